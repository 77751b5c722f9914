/*
 * A grid cell holds its row, its position, the adjacent cells GameGrid links, its ball, and an
 * occupancy flag that the searches read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    public class GridBallCell
    {
        public int Row;
        public Vector3 Position;
        public List<GridBallCell> Neighbours = new List<GridBallCell>();
        public Ball ContainedBall;
        public BallSearchNode BallSearchNode = new BallSearchNode();
    }

    // isActive: the cell holds a ball.
    public class BallSearchNode
    {
        public bool isActive;
    }
}
