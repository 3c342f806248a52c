/*
 * Base for UI screens that subscribe to a UIManager's screen-change notice, showing when the
 * announced type equals their own runtime type and hiding otherwise.
 */
using Manager;
using UnityEngine;

namespace UI
{
    public class Screen : MonoBehaviour
    {
        protected UIManager _manager;

        public void Init(UIManager manager)
        {
            _manager = manager;
            manager.RegisterOnScreenChanged(OnScreenChanged);
        }
        
        /// <summary>
        /// OnShow runs before activation, so overrides run while the object is still inactive.
        /// </summary>
        public void Show()
        {
            OnShow();
            gameObject.SetActive(true);
        }
        
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Exact type match, so a subclass is not shown for its base type.
        /// </summary>
        private void OnScreenChanged(System.Type screenType)
        {
            if (screenType == GetType())
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        protected virtual void OnShow()
        {
            
        }
    }
}
