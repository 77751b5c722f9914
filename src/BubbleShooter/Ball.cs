/*
 * Creates a new object for a ball of a numbered type at a given position; GridCell links the ball
 * to its cell once GameHandler.PositionBallAfterShot places it.
 */
using UnityEngine;

namespace BubbleShooter
{
    public class Ball : MonoBehaviour
    {
        public int type;
        public GridBallCell GridCell;

        // Its collider is off until it sits in a cell.
        public static Ball Create(int type, Vector3 position)
        {
            GameObject ballObject = new GameObject("Ball" + type);
            ballObject.AddComponent<CircleCollider2D>().enabled = false;
            Ball ball = ballObject.AddComponent<Ball>();
            ball.type = type;
            ball.transform.position = position;
            return ball;
        }
    }
}
