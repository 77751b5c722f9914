using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    // A shot's path (the start, each bounce, the end point) and the cell it lands in.
    public class ShootBallData
    {
        public int BallType;
        public List<Vector3> HitPoints = new List<Vector3>();
        public Vector3 EndPoint;
        public GridBallCell closestCell;

        public void AnalyzeData()
        {
            EndPoint = HitPoints[HitPoints.Count - 1];
        }
    }
}
