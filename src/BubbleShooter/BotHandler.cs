/*
 * Plays bubble-shooter levels automatically for testing by simulating aims and shooting wherever
 * the most matching balls would result. Create starts a loop that, on each turn, sweeps 101 aim
 * points across the playfield, places the shooting ball in the cell each aim reaches, counts the
 * matches and then undoes the placement. When the waiting ball has a different type, it tries that
 * ball too and keeps whichever scores higher. After each game the moves and score are stored in
 * static lists and the scene reloads until twenty games are recorded, after which it returns to
 * the level builder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace BubbleShooter
{
    public class BotHandler : MonoBehaviour
    {
        public static BotHandler instance;
        /// <summary>
        /// Number of steps in the aim sweep. The sweep produces devisions + 1 aims, and the random
        /// fallback draws only from the first devisions of them.
        /// </summary>
        private int devisions = 100;
        public static List<int> BotScores; //for debug purposes
        public static List<int> BotMoves; //for debug purposes
        private const int maxTrys = 20; //for debug purposes
        public GameObject BackToEditorButton; //for debug purposes
        public Text BotGames; //for debug purposes


        //for debug purposes
        public void BackToEditorOnClick()
        {
            // During a bot test this button does nothing until all tries are recorded.
            if (GameHandler.BotTest && BotMoves.Count < maxTrys)
                return;
            SceneManager.LoadScene("LevelBuilderBbl");
        }

        void Awake()
        {
            instance = this;
        }


        public void Create()
        {
            StartCoroutine(LogicRoutine());
        }

        IEnumerator LogicRoutine()
        {
            // Shows the current try; for example, "Trys 3/20" when two scores are already stored.
            BotGames.text = "Trys " + (BotScores.Count + 1) + "/" + maxTrys; //for debug purposes
            BotGames.gameObject.SetActive(true); //for debug purposes
            while (!GameEvents.instance.IsGameOver)
            {
                Dictionary<Vector3, int> xPosAndHitCountBallA = new Dictionary<Vector3, int>();
                CalculateShots(xPosAndHitCountBallA);
                int maxHitsBallA;
                Vector3 bestShotBallA = GetBestShootPosition(xPosAndHitCountBallA, out maxHitsBallA);
                // The comparison is only worth doing when the balls differ, since swapping
                // identical types gives the same results.
                if (PlayerHandler.instance.ShootingBall.type != PlayerHandler.instance.WaitingBall.type)
                {
                    PlayerHandler.instance.StartCoroutine(PlayerHandler.instance.SwitchBallC());
                    Dictionary<Vector3, int> xPosAndHitCountBallB = new Dictionary<Vector3, int>();
                    CalculateShots(xPosAndHitCountBallB);
                    int maxHitsBallB;
                    Vector3 bestShotBallB = GetBestShootPosition(xPosAndHitCountBallB, out maxHitsBallB);
                    // Ball A must score strictly more to win, so ties go to the swapped ball;
                    // otherwise the swap is undone.
                    if (maxHitsBallA > maxHitsBallB)
                        PlayerHandler.instance.StartCoroutine(PlayerHandler.instance.SwitchBallC()); //back to default
                    else
                        bestShotBallA = bestShotBallB;
                }
                InputHandler.instance.ShootBall(bestShotBallA);
                // Waits one physics step between shots before checking for game over again.
                yield return new WaitForFixedUpdate();
            }
            BotMoves.Add(GameEvents.instance.MovesPlayed); //for debug purposes
            BotScores.Add(GameEvents.instance.Score); //for debug purposes
            // Reloading the game scene starts a fresh bot run, while the static lists keep the
            // tallies across loads.
            if (BotMoves.Count < maxTrys) //for debug purposes
                SceneManager.LoadScene("GameBbl");
            else
                BackToEditorOnClick();
        }

        public void CalculateShots(Dictionary<Vector3, int> xPosAndHitCount)
        {
            //all possible shoots
            float LeftX = GameGrid.instance.LeftCollider.position.x;
            float RightX = GameGrid.instance.RightCollider.position.x;
            
            
            devisions = 100;
            float y = InputHandler.instance.GetLowestShootY(); //should be the lowest shoot you can make
            float z = 0;

            // The inclusive loop gives devisions + 1 aims. Example with LeftX -3 and RightX 3: i =
            // 25 gives x = -3 + 6 * 0.25 = -1.5.
            for (int i = 0; i <= devisions; i++)
            {
                float x = LeftX + (RightX - LeftX) * ((float) i / devisions);
                Vector3 screenPos = new Vector3(x, y, z);

                ShootBallData shootBallData = new ShootBallData();
                shootBallData.BallType = PlayerHandler.instance.ShootingBall.type;
                // The path begins at the launcher position, so the ray points recorded next
                // continue from there.
                shootBallData.HitPoints.Add(PlayerHandler.instance.ShootingBallPos.position);

                //will save the points and the walls it hit into the shootBallData
                InputHandler.instance.RayStart(screenPos, shootBallData);
                shootBallData.AnalyzeData();
                
                GameHandler.instance.CalculateBallShootData(shootBallData, true);
                bool merged = false;
                Ball ball = PlayerHandler.instance.ShootingBall;

                // The simulated ball is placed in closestCell, the landing cell taken from
                // shootBallData.
                GameHandler.instance.PositionBallAfterShot(ball, shootBallData.closestCell);
                List<Ball> matchingBalls = new List<Ball>();
                // matchingBalls collects the balls that would match, and its count becomes this
                // aim's score.
                GameHandler.instance.SearchMatchingBalls(ball, matchingBalls, shootBallData, false, ref merged);
                

                // Undone before the next aim so that each simulation starts from the real board.
                ResetBallToShooting(ball, shootBallData.closestCell);
                // Each aim vector is a key. The x values differ as long as the side colliders are
                // apart; otherwise Add would throw on a repeated key.
                xPosAndHitCount.Add(screenPos, matchingBalls.Count);
            }
        }

        /// <summary>
        /// Reverses the placement from PositionBallAfterShot. It frees the cell and its search
        /// node, returns the ball to the launcher unparented, and disables its collider.
        /// </summary>
        private void ResetBallToShooting(Ball shootingBall, GridBallCell cellToClear)
        {
            if (cellToClear != null)
            {
                cellToClear.ContainedBall = null;
                cellToClear.BallSearchNode.isActive = false;
            }
            shootingBall.transform.SetParent(null, false);
            shootingBall.transform.position = PlayerHandler.instance.ShootingBallPos.position;
            shootingBall.GridCell = null;
            shootingBall.GetComponent<CircleCollider2D>().enabled = false;
        }

        /// <summary>
        /// Ties keep the first, leftmost position. Below two matches a pseudo-random one of the first
        /// 100 aims is used.
        /// </summary>
        private Vector3 GetBestShootPosition(Dictionary<Vector3, int> xPosAndHitCount, out int maxHits)
        {
            int bestHitsSoFar = 0;
            Vector3 bestPositionSoFar = Vector3.zero;

            int randomValue = Random.Range(0, devisions);
            Vector3 randomPosition = Vector3.zero;

            int i = 0;
            foreach (Vector3 position in xPosAndHitCount.Keys)
            {
                int hits = xPosAndHitCount[position];
                if (hits > bestHitsSoFar)
                {
                    bestHitsSoFar = hits;
                    bestPositionSoFar = position;
                }

                // Remembers the aim at the drawn index during the same scan, so the fallback needs
                // no extra pass.
                if (i == randomValue)
                    randomPosition = position;
                i++;
            }

            if (bestHitsSoFar < 2)
                bestPositionSoFar = randomPosition;

            // maxHits holds the best count even when a random aim is returned. Example: a best
            // count of 1 returns a random aim with maxHits 1.
            maxHits = bestHitsSoFar;
            return bestPositionSoFar;
        }
    }
}
