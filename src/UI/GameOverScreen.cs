/*
 * Game-over screen that shows the finished round's score and the best score, and switches between
 * a normal layout and a new-record layout based on ScoreManager's last save.
 */
using UnityEngine;
using UnityEngine.UI;

using Manager;

namespace UI
{
    public class GameOverScreen : Screen
    {
        #region Fields
        [SerializeField]
        private Text scoreText;

        [SerializeField]
        private Text maxScoreText;

        [SerializeField]
        private Text newRecordText;

        [SerializeField]
        private Transform normalGroupTransform;

        [SerializeField]
        private Transform newRecordGroupTransform;
        #endregion

        #region UI callbacks
        /// <summary>
        /// The restart goes through GameManager, which also brings back the in-game screen.
        /// </summary>
        public void OnTryAgainButtonClick()
        {
            GameManager.Instance.ResetGame();
        }
        #endregion

        #region Overrides
        protected override void OnShow()
        {
            base.OnShow();
            var scoreManager = ScoreManager.Instance;
            scoreText.text = scoreManager.Score.ToString();
            maxScoreText.text = scoreManager.Max.ToString();
            // After a record, Max already equals the round's score, so this shows the new best.
            newRecordText.text = scoreManager.Max.ToString();

            normalGroupTransform.gameObject.SetActive(!scoreManager.IsNewRecord);
            newRecordGroupTransform.gameObject.SetActive(scoreManager.IsNewRecord);
        }
        #endregion
    }
}
