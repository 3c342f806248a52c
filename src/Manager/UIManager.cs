/*
 * Switches between the in-game and game-over screens by broadcasting the chosen screen's Type to
 * registered listeners, and forwards score text to the in-game screen. On Start it initializes
 * every child Screen, inactive ones included, and then shows the in-game screen.
 */
using Base;
using System;
using UI;
using UnityEngine;
using Utils;

namespace Manager
{
    public class UIManager : Singleton<UIManager>
    {
        public enum ScreenEnum
        {
            InGame,
            GameOver
        }

        #region Refs
        [Header("Ref")]
        [SerializeField]
        private InGameScreen inGameScreen;
        #endregion

        #region Fields
        /// <summary>
        /// This struct field is mutated in place, so registrations made through it persist here;
        /// Invoke before any registration does nothing.
        /// </summary>
        private SafeEventDispatcher<Type> _changeScreenDispatcher;
        #endregion

        #region Methods
        private void Start()
        {
            var screens = gameObject.GetComponentsInChildren<UI.Screen>(true);
            foreach (var screen in screens)
            {
                screen.Init(this);
            }
            Show(ScreenEnum.InGame);
        }

        public void RegisterOnScreenChanged(SafeEventDispatcher<Type>.Action callback)
        {
            _changeScreenDispatcher.RegisterCallback(callback);
        }

        public void Show(ScreenEnum screen)
        {
            switch (screen)
            {
                case ScreenEnum.InGame:
                    _changeScreenDispatcher.Invoke(typeof(InGameScreen));
                    break;
                case ScreenEnum.GameOver:
                    // Runs before the broadcast, so screens reacting to game over read the updated
                    // Max and IsNewRecord.
                    ScoreManager.Instance.SaveScore();
                    _changeScreenDispatcher.Invoke(typeof(GameOverScreen));
                    break;
            }
        }

        public void SetScore(int score)
        {
            inGameScreen.SetScore(score);
        }
        #endregion
    }
}
