/*
 * Makes a piece built from child DropTriggerObject cells draggable with the mouse, droppable onto
 * the board, and testable for whether it fits anywhere. On Start, each cell is initialized with
 * this piece and its offset from the first cell is turned into a flat board index. A drag starts
 * only when the raycast hits this piece's own collider, and each drag update tweens toward the
 * cursor. On mouse up, the drop callback fires and the piece is hidden only if every cell reports
 * droppable, then the piece tweens back to its start position. SetLocalPosition records that start
 * position.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Manager;
using Objects;
using UnityEngine;

namespace Interactive
{
    public class Draggable : MonoBehaviour
    {
        /// <summary>
        /// Flat board offsets of each cell relative to the first cell, in GetComponentsInChildren
        /// order. The first entry is 0.
        /// </summary>
        [SerializeField] private List<int> _indexList = new();
        private Camera _mainCamera;
        private Collider2D _collider;
        private Transform _transform;
        private Vector3 _startPosition;
        private DropTriggerObject[] _dropTriggerObjects;

        private bool _isDragging;
        private Transform _pivotTransform;

        private Config.GameConfig GameConfig => GameManager.Instance.GameConfig;
        public event Action OnDragStartEvent;
        public event Action OnDragEndEvent;
        protected event DropCallback OnDropCallback;

        private void Awake()
        {
            _transform = transform;
            _mainCamera = Camera.main;
            _collider = gameObject.GetComponent<Collider2D>();
            _dropTriggerObjects = gameObject.GetComponentsInChildren<DropTriggerObject>();
            // The first cell is the pivot, so Awake requires at least one DropTriggerObject child.
            _pivotTransform = _dropTriggerObjects[0].transform;
        }

        private void Start()
        {
            foreach (var dropTriggerObject in _dropTriggerObjects)
            {
                dropTriggerObject.Init(this);
                AddToIndexList(dropTriggerObject);
            }
        }

        private void AddToIndexList(DropTriggerObject dropTriggerObject)
        {
            var size = GameManager.Instance.MapGenerator.Size;
            var pivot = _pivotTransform.localPosition;
            var pos = dropTriggerObject.LocalPosition - pivot;
            // Row-major index. With Size.x of 9, a cell one right and two up from the pivot gives
            // 1 + 2 * 9 = 19. The int casts truncate toward zero.
            _indexList.Add((int)pos.x + (int)pos.y * size.x);
        }

        private void OnMouseDown()
        {
            var mousePos = _mainCamera.ScreenToWorldPoint(Input.mousePosition);
            var hit = Physics2D.Raycast(mousePos, Vector2.zero, 0.1f);
            // A drag begins only when this piece's collider is the one hit, so a press landing on
            // another collider starts nothing.
            _isDragging = _collider == hit.collider;

            if (_isDragging) OnDragBegin();
        }

        private void OnMouseUp()
        {
            if (!_isDragging) return;
            _isDragging = false;

            if (IsDroppable())
            {
                OnDropCallback?.Invoke(this);
                // The callback runs while the piece is still active, and the piece is hidden
                // afterwards.
                gameObject.SetActive(false);
            }

            OnDragEnd();
        }

        private void OnDragBegin()
        {
            _transform.localScale = Vector3.one * GameConfig.draggingScale;
            OnDragStartEvent?.Invoke();
        }

        private void OnDragEnd()
        {
            // Also runs after a successful drop, so the hidden piece returns to its start position
            // and idle scale.
            MoveToPosition(_startPosition);
            _transform.localScale = Vector3.one * GameConfig.idleScale;
            OnDragEndEvent?.Invoke();
        }

        private void OnMouseDrag()
        {
            if (!_isDragging) return;
            var pos = _mainCamera.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0;
            MoveToPosition(pos);
        }

        private void MoveToPosition(Vector3 pos)
        {
            _transform.DOMove(pos, GameConfig.dragMoveDelay);
        }

        public bool IsDroppable()
        {
            foreach (var dropTriggerObject in _dropTriggerObjects)
            {
                if (!dropTriggerObject.IsDroppable()) return false;
            }

            return true;
        }

        public bool CheckAvailableDrop()
        {
            var availableIndexList = GameManager.Instance.MapGenerator.AvailableIndexList;

            foreach (var availableIndex in availableIndexList)
            {
                // Aligns the first cell with each free index in turn. For example, offsets {0,1,9}
                // at free index 30 become {30,31,39}.
                var offset = availableIndex - _indexList[0];
                var calcIndexList = _indexList.ConvertAll(input => input + offset);

                bool hasLeftEdge = false;
                bool hasRightEdge = false;
                calcIndexList.ForEach(i =>
                {
                    // With a row width of 9, a placement touching both column 0 and column 8 has
                    // wrapped across a row and is skipped. For example, {8,9} has 8 on the right
                    // edge and 9 on the left.
                    hasLeftEdge |= i % 9 == 0;
                    hasRightEdge |= (i + 1) % 9 == 0;
                });

                if (hasLeftEdge && hasRightEdge) continue;
                
                // Every shifted cell must also be free. The first placement that fits ends the
                // search with true.
                var isMatch = calcIndexList.TrueForAll(input => availableIndexList.Contains(input));
                if (isMatch)
                {
                    Debug.Log(string.Join(",", calcIndexList));
                    return true;
                }
            }

            return false;
        }

        public void SetLocalPosition(Vector3 localPosition)
        {
            _transform.localPosition = localPosition;
            // Stores the world position after setting the local one, because MoveToPosition tweens
            // in world space.
            _startPosition = _transform.position;
        }

        public void RegisterDropEvent(DropCallback callback)
        {
            OnDropCallback += callback;
        }

        public void UnregisterDropEvent(DropCallback callback)
        {
            OnDropCallback -= callback;
        }

        public void RegisterDragEvents(Action dragStartCallback, Action dragEndCallback)
        {
            OnDragStartEvent += dragStartCallback;
            OnDragEndEvent += dragEndCallback;
        }

        /// <summary>
        /// Handlers receive the piece that was dropped.
        /// </summary>
        public delegate void DropCallback(Draggable draggable);
    }
}
