/*
 * Singleton hub that hands the shared GameConfig and MapGenerator to other components and runs the
 * two round transitions: restarting a game and ending it.
 */
using Base;
using UnityEngine;
using Map;

namespace Manager
{
    public class GameManager : Singleton<GameManager>
    {
        #region Config
        [Header("Config")]
        [SerializeField]
        private Config.GameConfig gameConfig;
        #endregion

        #region Refs
        [Header("Ref")]
        [SerializeField]
        private MapGenerator mapGenerator;

        [SerializeField]
        private ShapeSpawner shapeSpawner;
        #endregion

        #region Properties
        public MapGenerator MapGenerator => mapGenerator;
        public Config.GameConfig GameConfig => gameConfig;
        #endregion

        #region Methods
        /// <summary>
        /// Zeroing the score also writes 0 to the in-game screen; the board and the offered shapes
        /// are rebuilt after it.
        /// </summary>
        public void ResetGame()
        {
            UIManager.Instance.Show(UIManager.ScreenEnum.InGame);
            ScoreManager.Instance.ResetScore();
            mapGenerator.ResetMap();
            shapeSpawner.ResetSpawn();
        }

        /// <summary>
        /// The score is saved inside UIManager.Show for this screen, not here.
        /// </summary>
        public void GameOver()
        {
            UIManager.Instance.Show(UIManager.ScreenEnum.GameOver);
        }
        #endregion
    }
}
