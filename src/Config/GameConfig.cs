/*
 * Holds tunable colors, scales and tween durations in a ScriptableObject asset, created from the
 * editor's asset menu and read at runtime through GameManager.
 */
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName = "GameConfig", menuName = "ScriptableObjects/GameConfig", order = 1)]
    public class GameConfig : ScriptableObject
    {
        [Header("Color")]
        public Color activeColor;
        public Color invalidColor;
        public Color hoverColor;
        public Color[] tiledColors;
        
        [Header("Input")]
        [Tooltip("Input dragging animation move delay")]
        public float dragMoveDelay = 0.5f;

        [Header("DragObject")]
        public float idleScale = 0.65f;
        public float draggingScale = 0.8f;
        
        [Header("DragUnitObject")]
        public float unitDraggingScale = 0.75f;
        
        [Header("DropObject")]
        public float fillAnimDuration = 0.25f;
        public float bingoAnimDuration = 0.25f;
    }
}
