/*
 * Flies a fired ball as a coroutine, then lands it, pops and drops balls, and checks for game
 * over. BallsReady is false from the first step until a frame after that check, and InputHandler
 * refuses shots in the meantime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    public class GridMovement : MonoBehaviour
    {
        public static GridMovement instance;

        public bool BallsReady = true;

        void Awake()
        {
            instance = this;
        }

        // Flies the ball along the path, a point a frame, lands it and pops what it joins.
        public IEnumerator MoveBall(Ball ball, ShootBallData shootBallData)
        {
            BallsReady = false;
            foreach (Vector3 point in shootBallData.HitPoints)
            {
                ball.transform.position = point;
                yield return null;
            }
            bool merged = false;
            // A null closestCell leaves the ball where the path ended.
            GameHandler.instance.PositionBallAfterShot(ball, shootBallData.closestCell);
            GameHandler.instance.SearchMatchingBalls(ball, new List<Ball>(), shootBallData, true, ref merged);
            GameEvents.instance.CheckGameOver();
            yield return null;
            BallsReady = true;
        }
    }
}
