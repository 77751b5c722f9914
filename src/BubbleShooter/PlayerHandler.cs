using System.Collections;
using System.Linq;
using UnityEngine;

namespace BubbleShooter
{
    public class PlayerHandler : MonoBehaviour
    {
        public static PlayerHandler instance;

        public Transform ShootingBallPos;
        public Transform WaitingBallPos;
        public Ball ShootingBall;
        public Ball WaitingBall;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            ShootingBall = NewBall(ShootingBallPos);
            WaitingBall = NewBall(WaitingBallPos);
        }

        // The waiting ball comes up; a new one of a type still on the grid waits.
        public void NextBall()
        {
            ShootingBall = WaitingBall;
            ShootingBall.transform.position = ShootingBallPos.position;
            WaitingBall = NewBall(WaitingBallPos);
        }

        private Ball NewBall(Transform place)
        {
            int[] types = GameGrid.instance.Cells.Where(c => c.BallSearchNode.isActive).Select(c => c.ContainedBall.type).Distinct().ToArray();
            return Ball.Create(types[Random.Range(0, types.Length)], place.position);
        }

        // Swaps the balls before the first yield, which stands for the animation.
        public IEnumerator SwitchBallC()
        {
            (ShootingBall, WaitingBall) = (WaitingBall, ShootingBall);
            ShootingBall.transform.position = ShootingBallPos.position;
            WaitingBall.transform.position = WaitingBallPos.position;
            yield return null;
        }
    }
}
