/*
 * Drives the sprite of one board cell with DOTween. At rest the cell is hidden and unrotated. A
 * fill tints it and grows it to full size. A bingo spins it 200 degrees while shrinking it to
 * zero, then resets it. Colors and durations are read from GameConfig through GameManager.
 */
using DG.Tweening;
using Manager;
using UnityEngine;

namespace Animation
{
    public class DropObjectAnimation : MonoBehaviour
    {
        private Transform _transform;
        private SpriteRenderer _spriteRenderer;
        private Config.GameConfig GameConfig => GameManager.Instance.GameConfig;

        private void Awake()
        {
            _transform = transform;
            _spriteRenderer = GetComponent<SpriteRenderer>();
            ResetState();
        }

        public void ResetState()
        {
            _spriteRenderer.color = Color.clear;
            _transform.localRotation = Quaternion.identity;
        }

        public void PlayFill()
        {
            _spriteRenderer.color = GameConfig.activeColor;
            _transform.localScale = Vector3.one * GameConfig.unitDraggingScale;
            // Starts at unitDraggingScale (0.75 by default) and grows to scale 1 over
            // fillAnimDuration.
            _transform.DOScale(Vector3.one, GameConfig.fillAnimDuration);
        }

        public void PlayBingo()
        {
            _transform.DOLocalRotate(new Vector3(0, 0, 200), GameConfig.bingoAnimDuration, RotateMode.LocalAxisAdd);
            // ResetState runs when the shrink completes. It clears color and rotation but leaves
            // scale at zero until the next PlayFill sets it.
            _transform.DOScale(Vector3.zero, GameConfig.bingoAnimDuration)
                .onComplete += ResetState;
        }
    }
}
