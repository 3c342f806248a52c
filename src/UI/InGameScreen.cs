/*
 * In-game screen that displays the running score and lets the player give up, which goes through
 * the game-over path and so saves the score.
 */
using UnityEngine;
using UnityEngine.UI;

using Manager;

namespace UI
{
    public class InGameScreen : Screen
    {
        #region Fields
        [SerializeField]
        private Text scoreText;
        #endregion

        #region Methods
        public void SetScore(int score)
        {
            scoreText.text = score.ToString();
        }
        #endregion

        #region UI callbacks
        public void OnSurrenderButtonClick()
        {
            UIManager.Instance.Show(UIManager.ScreenEnum.GameOver);
        }
        #endregion
    }
}
