/*
 * One cell of a draggable shape, placed as a child of its Draggable. It tracks the board cell it
 * currently overlaps, reports whether that cell can accept it and scales its visual while
 * dragging. When the parent Draggable reports a drop, it fires the callbacks that board cells
 * registered on it.
 */
using Config;
using Interactive;
using Manager;
using UnityEngine;

namespace Objects
{
    public class DropTriggerObject : MonoBehaviour
    {
        #region Definitions
        public delegate void SimpleEvent();
        #endregion

        #region Fields
        [SerializeField]
        private Transform _visualTransform;
        private DropObject _dropObject;
        private Draggable _draggable;
        private Transform _transform;
        private event SimpleEvent OnDropCallback;
        #endregion

        #region Properties
        public Draggable Draggable => _draggable;
        public Vector3 LocalPosition => _transform.localPosition;
        private GameConfig GameConfig => GameManager.Instance.GameConfig;
        #endregion

        #region Methods
        private void Awake()
        {
            // The direct parent must hold a Draggable; its drop event is subscribed here and
            // released in OnDestroy.
            var draggable = transform.parent.gameObject.GetComponent<Draggable>();
            draggable.RegisterDropEvent(TriggerDropCallback);
            _transform = transform;
        }

        private void OnDestroy()
        {
            var draggable = transform.parent.gameObject.GetComponent<Draggable>();
            draggable.UnregisterDropEvent(TriggerDropCallback);
        }

        /// <summary>
        /// The Draggable property stays null until this runs; DropObject reads it through that
        /// property when tinting.
        /// </summary>
        public void Init(Draggable draggable)
        {
            _draggable = draggable;
            draggable.RegisterDragEvents(OnDragStart, OnDragEnd);
        }

        public void RegisterOnDropCallback(SimpleEvent callback)
        {
            OnDropCallback += callback;
        }

        public void UnregisterOnDropCallback(SimpleEvent callback)
        {
            OnDropCallback -= callback;
        }

        public void SetDropTarget(DropObject target)
        {
            // The last cell entered becomes the target and replaces any earlier one.
            _dropObject = target;
        }

        public void ClearDropTarget(DropObject target)
        {
            // Clears only the given cell: a shape cell can enter the next board cell before it
            // leaves the one before.
            if (_dropObject == target) _dropObject = null;
        }

        private void OnDragStart()
        {
            _visualTransform.localScale = Vector3.one * GameConfig.unitDraggingScale;
        }

        private void OnDragEnd()
        {
            _visualTransform.localScale = Vector3.one;
        }

        public bool IsDroppable()
        {
            // Unity's bool conversion of the target is false when the target is null or destroyed;
            // when a target exists, that cell's own droppable flag decides.
            return _dropObject && _dropObject.IsDroppable;
        }

        private void TriggerDropCallback(Draggable draggable)
        {
            OnDropCallback?.Invoke();
            // Subscribers and the target are cleared after a single fire, so each hover registration
            // handles at most one drop and a filled cell is not kept as this cell's target.
            OnDropCallback = null;
            _dropObject = null;
        }
        #endregion
    }
}
