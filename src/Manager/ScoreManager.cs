/*
 * Keeps the current round's score and the best score, which persists across sessions in
 * PlayerPrefs. Every change to the current score is pushed to the in-game screen through
 * UIManager.
 */
using Base;
using UnityEngine;

namespace Manager
{
    public class ScoreManager : Singleton<ScoreManager>
    {
        #region Const
        private const string KEY_MAX_SCORE = "max_score";
        #endregion

        #region Fields
        private int _score = 0;
        private int _max = 0;
        private bool _isNewRecord = false;
        #endregion

        #region Properties
        public bool IsNewRecord => _isNewRecord;
        public int Score => _score;
        public int Max => _max;
        #endregion

        #region Methods
        private void Awake()
        {
            _max = PlayerPrefs.GetInt(KEY_MAX_SCORE, 0);
        }

        public void AddScore(int value)
        {
            _score += value;
            UpdateUI();
        }

        public void ResetScore()
        {
            _score = 0;
            UpdateUI();
        }

        public void SaveScore()
        {
            // Re-reads the stored best and counts only a strictly higher score as a record: with
            // 10 stored, a score of 10 leaves 10 and no record, while a score of 12 stores 12.
            _max = PlayerPrefs.GetInt(KEY_MAX_SCORE, 0);
            _isNewRecord = _score > _max;
            if (!_isNewRecord)
            {
                return;
            }
            _max = _score;
            PlayerPrefs.SetInt(KEY_MAX_SCORE, _score);
        }

        private void UpdateUI()
        {
            UIManager.Instance.SetScore(_score);
        }
        #endregion
    }
}
