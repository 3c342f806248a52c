/*
 * Offers the player three draggable shapes at a time. Init creates one hidden instance per prefab
 * and subscribes to its drop event, and Spawn activates random hidden instances until three are
 * active at the first three pivots. Each drop removes that shape from the active list and refills
 * all three once the list is empty. At the end of the frame it asks the remaining shapes whether
 * any can still be placed, and ends the game if none can.
 */
using Config;
using Interactive;
using Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Map
{
    public class ShapeSpawner : MonoBehaviour
    {
        #region Config
        [SerializeField]
        private Transform container;

        [SerializeField]
        private Draggable[] prefabs;

        [SerializeField]
        private GameObject[] pivots;
        #endregion

        #region Fields
        private List<Draggable> _draggables = new List<Draggable>();
        private List<Draggable> _actives = new List<Draggable>();
        #endregion

        #region Properties
        private GameConfig GameConfig => GameManager.Instance.GameConfig;
        #endregion

        #region Methods
        private void Awake()
        {
            Init();
            Spawn();
        }

        private void Init()
        {
            foreach (var prefab in prefabs)
            {
                var instance = Instantiate(prefab, container);
                _draggables.Add(instance);
                instance.gameObject.SetActive(false);
                instance.RegisterDropEvent(OnDrop);
            }
        }

        private void Clear()
        {
            _draggables.ForEach(draggable => draggable.gameObject.SetActive(false));
            _actives.Clear();
        }

        private void Spawn()
        {
            var random = new System.Random();
            // Draws with replacement and skips instances that are already active, so the loop can
            // finish only with at least three prefabs and three pivots; a fresh Random is built on
            // each call.
            while (_actives.Count < 3)
            {
                var index = random.Next(0, _draggables.Count);
                var draggable = _draggables[index];
                if (draggable.gameObject.activeSelf)
                {
                    continue;
                }

                draggable.gameObject.SetActive(true);
                draggable.transform.localScale = Vector3.one * GameConfig.idleScale;
                // The slot index is the count before adding, so the shapes fill pivots 0, 1 and 2
                // in order.
                draggable.SetLocalPosition(pivots[_actives.Count].transform.localPosition);
                _actives.Add(draggable);
            }
        }

        private void OnDrop(Draggable draggable)
        {
            _actives.Remove(draggable);

            if (_actives.Count == 0)
            {
                Spawn();
            }

            StartCoroutine(CheckForGameOver());
        }

        private IEnumerator CheckForGameOver()
        {
            // Waits for the end of the frame so the check sees this frame's state, including any
            // refill made by OnDrop.
            yield return new WaitForEndOfFrame();
            Debug.Log("Check if game over?");
            bool canContinue = false;
            foreach (var active in _actives)
            {
                canContinue |= active.CheckAvailableDrop();
                if (canContinue)
                {
                    yield break;
                }
            }
            GameManager.Instance.GameOver();
        }

        public void DebugCheckGameOver()
        {
            StartCoroutine(CheckForGameOver());
        }

        public void ResetSpawn()
        {
            // Clear must run first: while three shapes are still listed as active, Spawn would add
            // none.
            Clear();
            Spawn();
        }
        #endregion
    }
}
