/*
 * A single board cell that reacts to the trigger cells of a dragged shape. On entering, it hands
 * its OnDrop to the shape's DropTriggerObject, makes itself that trigger's target and tints itself
 * for a valid or invalid drop; on leaving, it undoes these steps. When the shape is dropped, the
 * trigger calls OnDrop, which fills the cell, reports its integer coordinates to subscribers and
 * adds one point. Bingo and ResetState return a cell to empty and droppable.
 */
using UnityEngine;
using Animation;
using Manager;
using Config;
using System.Collections;

namespace Objects
{
    [RequireComponent(typeof(Collider2D))]
    public class DropObject : MonoBehaviour
    {
        #region Definitions
        public delegate void IntCoordinateCallback(int x, int y);
        #endregion

        #region Fields
        /// <summary>
        /// Resting color, captured from the sprite in Awake and replaced by SetColor; VisualNormal
        /// restores it.
        /// </summary>
        private Color _normalColor;
        private SpriteRenderer _spriteRenderer;
        private DropObjectAnimation _animator;
        private bool _isDroppable;
        private bool _isFill;
        private event IntCoordinateCallback OnDropEvent;
        #endregion

        #region Properties
        public bool IsDroppable => _isDroppable;
        public bool IsFill => _isFill;
        private GameConfig GameConfig => GameManager.Instance.GameConfig;
        #endregion

        #region Methods
        public void RegisterOnDrop(IntCoordinateCallback callback)
        {
            OnDropEvent += callback;
        }

        public void UnregisterOnDrop(IntCoordinateCallback callback)
        {
            OnDropEvent -= callback;
        }

        public void Bingo()
        {
            // Passes false so the bingo animation that just started is not reset.
            _animator.PlayBingo();
            ResetState(false);
        }

        public void SetColor(Color color)
        {
            _normalColor = color;
            _spriteRenderer.color = _normalColor;
        }

        public void ResetState(bool isResetAnim = true)
        {
            if (isResetAnim)
            {
                _animator.ResetState();
            }
            VisualNormal();
            _isDroppable = true;
            _isFill = false;
        }

        private void Awake()
        {
            _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            _animator = gameObject.GetComponentInChildren<DropObjectAnimation>(true);
            _normalColor = _spriteRenderer.color;
            _isDroppable = true;
            _isFill = false;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (_isDroppable == false)
            {
                return;
            }
            // The entering collider is expected to carry a DropTriggerObject; GetComponent returns
            // null otherwise.
            var drop = other.GetComponent<DropTriggerObject>();
            drop.RegisterOnDropCallback(OnDrop);
            drop.SetDropTarget(this);
            StartCoroutine(CheckForActiveVisual(drop));
        }

        private IEnumerator CheckForActiveVisual(DropTriggerObject dropTrigger)
        {
            // Waits until this frame's trigger events have all run before it asks the shape
            // whether it can drop, then tints the cell as hover or invalid.
            yield return new WaitForEndOfFrame();
            if (dropTrigger.Draggable.IsDroppable())
            {
                VisualActive();
            }
            else
            {
                VisualInvalidDrop();
            }
        }

        /// <summary>
        /// A cell filled while the shape overlapped it skips this cleanup. TriggerDropCallback
        /// already clears the callbacks and the target after a drop.
        /// </summary>
        private void OnTriggerExit2D(Collider2D other)
        {
            if (_isDroppable == false)
            {
                return;
            }
            VisualNormal();
            var drop = other.GetComponent<DropTriggerObject>();
            drop.UnregisterOnDropCallback(OnDrop);
            drop.ClearDropTarget(this);
        }

        private void OnDrop()
        {
            // A filled cell stops accepting shapes, which also makes the enter and exit handlers
            // return early.
            _isDroppable = false;
            _isFill = true;
            var localPosition = transform.localPosition;
            // The coordinates are the local position truncated toward zero, so cells are expected
            // at whole-number positions; a cell at (3.0, 2.0) reports 3, 2.
            OnDropEvent?.Invoke((int)localPosition.x, (int)localPosition.y);
            VisualFill();
            ScoreManager.Instance.AddScore(1);
        }

        private void VisualActive()
        {
            _spriteRenderer.color = GameConfig.hoverColor;
        }

        private void VisualInvalidDrop()
        {
            _spriteRenderer.color = GameConfig.invalidColor;
        }

        private void VisualNormal()
        {
            _spriteRenderer.color = _normalColor;
        }

        private void VisualFill()
        {
            _animator.PlayFill();
        }
        #endregion
    }
}
