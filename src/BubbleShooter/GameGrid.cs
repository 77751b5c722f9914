/*
 * Builds the hexagonal cells at Start, links each cell to the cells one ball width away, and
 * places the layout's balls through GameHandler. The wall x positions set the width of the grid,
 * and GameHandler.instance is ready because every Awake runs before any Start.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    // Hexagonal: row 0 is the top at y = 0, odd rows are half a ball to the right.
    public class GameGrid : MonoBehaviour
    {
        public const float RowHeight = 0.866f;
        public static GameGrid instance;

        public string[] Layout; // a digit is a ball of that type, '.' is empty
        public int Rows;
        public Transform LeftCollider;
        public Transform RightCollider;
        public List<GridBallCell> Cells = new List<GridBallCell>();

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            float left = LeftCollider.position.x;
            for (int row = 0; row < Rows; row++)
            {
                // Odd rows have one cell fewer: with walls at x 0 and 7, row 0 gets columns 0 to 7
                // and row 1 gets columns 0 to 6.
                for (int column = 0; column <= RightCollider.position.x - left - row % 2; column++)
                {
                    GridBallCell cell = new GridBallCell { Row = row, Position = new Vector3(left + column + row % 2 * 0.5f, -row * RowHeight, 0) };
                    // Side neighbours are 1 apart and diagonal ones about 0.99998 apart (0.5
                    // across, 0.866 down), so 1.01 catches all six and nothing further.
                    foreach (GridBallCell other in Cells.FindAll(c => Vector3.Distance(c.Position, cell.Position) < 1.01f))
                    {
                        other.Neighbours.Add(cell);
                        cell.Neighbours.Add(other);
                    }
                    Cells.Add(cell);
                    if (row < Layout.Length && column < Layout[row].Length && Layout[row][column] != '.')
                        GameHandler.instance.PositionBallAfterShot(Ball.Create(Layout[row][column] - '0', cell.Position), cell);
                }
            }
        }
    }
}
