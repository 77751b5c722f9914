/*
 * Applies a shot's result to the grid: it picks the landing cell, places a ball in a cell, then
 * pops a matching group and drops balls cut off from the top row, adding to GameEvents.Score.
 * InputHandler picks the cell when a shot is fired, GridMovement places the ball and pops after
 * the flight, and GameGrid places the level's balls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BubbleShooter
{
    public class GameHandler : MonoBehaviour
    {
        public static GameHandler instance;
        public static bool BotTest; //for debug purposes

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            if (BotTest)
                BotHandler.instance.Create();
        }

        // The free cell nearest the end that joins a ball or the top; a real shot flies on into it.
        public void CalculateBallShootData(ShootBallData shootBallData, bool isSimulation)
        {
            // MinBy gives null when no cell qualifies, and the first of equally near cells
            // otherwise.
            shootBallData.closestCell = GameGrid.instance.Cells.FindAll(c => !c.BallSearchNode.isActive && (c.Row == 0 || c.Neighbours.Exists(n => n.BallSearchNode.isActive)))
                .MinBy(c => Vector3.Distance(c.Position, shootBallData.EndPoint));
            // Appends the cell's position so that the flight ends on it; a simulation leaves the
            // path as it was.
            if (!isSimulation && shootBallData.closestCell != null)
                shootBallData.HitPoints.Add(shootBallData.closestCell.Position);
        }

        // The exact undo of BotHandler.ResetBallToShooting.
        public void PositionBallAfterShot(Ball ball, GridBallCell cell)
        {
            // With no cell, the ball stays where it is and gets no GridCell, so
            // SearchMatchingBalls then does nothing.
            if (cell == null)
                return;
            cell.ContainedBall = ball;
            cell.BallSearchNode.isActive = true;
            ball.transform.SetParent(GameGrid.instance.transform, false);
            ball.transform.position = cell.Position;
            ball.GridCell = cell;
            ball.GetComponent<CircleCollider2D>().enabled = true;
        }

        // With pop, 3 or more pop, then the balls no longer joined to the top row fall.
        public void SearchMatchingBalls(Ball ball, List<Ball> matchingBalls, ShootBallData shootBallData, bool pop, ref bool merged)
        {
            if (ball.GridCell == null)
                return;
            Collect(ball.GridCell, matchingBalls, cell => cell.ContainedBall.type == shootBallData.BallType);
            // The count includes the landed ball itself, so the landed ball plus two touching
            // balls of its type make a match.
            merged = matchingBalls.Count >= 3;
            if (!pop || !merged)
                return;
            matchingBalls.ForEach(b => Remove(b, 10));
            Audio.instance.playSound("pop");
            List<Ball> joined = new List<Ball>();
            GameGrid.instance.Cells.FindAll(c => c.Row == 0).ForEach(c => Collect(c, joined, any => true));
            // Balls not reached from row 0 fall, for 20 each: a pop of 3 that leaves 2 hanging
            // scores 30 + 40 = 70.
            foreach (GridBallCell cell in GameGrid.instance.Cells.FindAll(c => c.BallSearchNode.isActive && !joined.Contains(c.ContainedBall)))
                Remove(cell.ContainedBall, 20);
        }

        private void Collect(GridBallCell cell, List<Ball> balls, Predicate<GridBallCell> matches)
        {
            if (!cell.BallSearchNode.isActive || balls.Contains(cell.ContainedBall) || !matches(cell))
                return;
            balls.Add(cell.ContainedBall);
            cell.Neighbours.ForEach(neighbour => Collect(neighbour, balls, matches));
        }

        private void Remove(Ball ball, int score)
        {
            // The cell is emptied first, so later searches in this shot see it as free.
            ball.GridCell.ContainedBall = null;
            ball.GridCell.BallSearchNode.isActive = false;
            Destroy(ball.gameObject);
            GameEvents.instance.Score += score;
        }
    }
}
