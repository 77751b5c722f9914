/*
 * Turns an aim point into a move. It traces the shot as a straight ray from the shooting ball that
 * bounces off the side walls, has GameHandler pick the landing cell from the path's last point,
 * counts the move, brings up the next ball, and starts the flight in GridMovement. The path is
 * kept in ShootBallData.HitPoints.
 */
using System;
using UnityEngine;

namespace BubbleShooter
{
    public class InputHandler : MonoBehaviour
    {
        public static InputHandler instance;

        void Awake()
        {
            instance = this;
        }

        // The lowest aim that still goes upwards.
        public float GetLowestShootY()
        {
            return PlayerHandler.instance.ShootingBallPos.position.y + 1;
        }

        // Adds each wall bounce and the point where the ball touches a ball or reaches the top row.
        public void RayStart(Vector3 aim, ShootBallData shootBallData)
        {
            // Continues from the path's last point, which ShootBall first sets to the ball's
            // position.
            Vector3 from = shootBallData.HitPoints[shootBallData.HitPoints.Count - 1];
            Vector3 direction = (aim - from).normalized;
            for (int bounce = 0; bounce < 100; bounce++)
            {
                float wallX = (direction.x < 0 ? GameGrid.instance.LeftCollider : GameGrid.instance.RightCollider).position.x;
                // These are the distances along the ray to y = 0 and to the wall ahead. From (3.5,
                // -8.66) at 45° up and to the right, the top is 12.25 away and the right wall at x
                // 7 only 4.95, so the shot bounces.
                float distance = Math.Min(-from.y / direction.y, (wallX - from.x) / direction.x);
                bool wall = distance < -from.y / direction.y;
                foreach (GridBallCell cell in GameGrid.instance.Cells.FindAll(c => c.BallSearchNode.isActive))
                {
                    Vector3 toCell = cell.Position - from;
                    float along = Vector3.Dot(toCell, direction);
                    float missSquared = Vector3.Dot(toCell, toCell) - along * along;
                    // Balls touch when their centres are 1 apart, so a ball whose centre lies
                    // within 1 of the ray is hit sqrt(1 - missSquared) before the ray's closest
                    // point to it.
                    if (along > 0 && missSquared < 1 && along - MathF.Sqrt(1 - missSquared) < distance)
                    {
                        distance = Math.Max(0, along - MathF.Sqrt(1 - missSquared));
                        wall = false;
                    }
                }
                from += direction * distance;
                shootBallData.HitPoints.Add(from);
                if (!wall)
                    return;
                direction.x = -direction.x;
            }
        }

        // A move; ignored while the balls are not ready or the game is over.
        public void ShootBall(Vector3 aim)
        {
            if (!GridMovement.instance.BallsReady || GameEvents.instance.IsGameOver)
                return;
            Ball ball = PlayerHandler.instance.ShootingBall;
            ShootBallData shootBallData = new ShootBallData { BallType = ball.type };
            shootBallData.HitPoints.Add(ball.transform.position);
            RayStart(aim, shootBallData);
            shootBallData.AnalyzeData();
            GameHandler.instance.CalculateBallShootData(shootBallData, false);
            GameEvents.instance.MovesPlayed++;
            PlayerHandler.instance.NextBall();
            GridMovement.instance.StartCoroutine(GridMovement.instance.MoveBall(ball, shootBallData));
            Audio.instance.playSound("shoot");
        }
    }
}
