using UnityEngine;

namespace BubbleShooter
{
    public class GameEvents : MonoBehaviour
    {
        public static GameEvents instance;

        public int Level;
        public int Moves;
        public int Score;
        public int MovesPlayed;
        public bool IsGameOver;

        void Awake()
        {
            instance = this;
        }

        // Won when the grid is empty, lost when the moves have run out or a ball is in the bottom row.
        public void CheckGameOver()
        {
            bool won = !GameGrid.instance.Cells.Exists(c => c.BallSearchNode.isActive);
            if (!won && MovesPlayed < Moves && !GameGrid.instance.Cells.Exists(c => c.BallSearchNode.isActive && c.Row == GameGrid.instance.Rows - 1))
                return;
            IsGameOver = true;
            if (AnalyticsHandler.instance != null)
                AnalyticsHandler.instance.SendLevelOver(Level, won);
        }
    }
}
