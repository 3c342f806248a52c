// The host: builds in code what the Unity scene and its prefabs held, runs the engine stand-in's frames,
// moves its pointer and reads the board back from the game's own objects.
using System.Linq;
using System.Reflection;
using Animation;
using Config;
using DG.Tweening;
using Interactive;
using Manager;
using Map;
using Objects;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public class Game
    {
        #region Scene
        // Each shape's cells as whole-number offsets, the first cell at (0, 0).
        public static readonly (int x, int y)[][] DefaultShapes =
        {
            new[] { (0, 0) },
            new[] { (0, 0), (1, 0) },
            new[] { (0, 0), (0, 1) },
            new[] { (0, 0), (1, 0), (2, 0) },
            new[] { (0, 0), (0, 1), (0, 2) },
            new[] { (0, 0), (1, 0), (0, 1), (1, 1) },
            new[] { (0, 0), (1, 0), (0, 1), (0, 2) },
        };

        private readonly Camera _camera;
        private readonly GameConfig _config;
        private readonly MapGenerator _map;
        private readonly ShapeSpawner _spawner;
        private readonly Transform _container;
        private readonly Transform[] _pivots;
        private readonly InGameScreen _inGame;
        private readonly Text _score;
        private readonly GameOverScreen _gameOver;
        private readonly Text _gameOverScore;
        private readonly Text _best;
        private readonly GameObject _newRecordGroup;
        private Draggable _held;

        /// <summary>
        /// Starts a new run: the scene is built under an inactive root and activated once every
        /// serialized field is set, as the engine loads a scene, then its first frame runs.
        /// </summary>
        public Game((int x, int y)[][] shapes = null)
        {
            Engine.Reset();
            var root = new GameObject("Scene");
            root.SetActive(false);
            var assets = new GameObject("Prefabs");
            assets.SetActive(false);

            _config = ScriptableObject.CreateInstance<GameConfig>();
            _config.activeColor = new Color(0.2f, 0.5f, 1f, 1f);
            _config.invalidColor = new Color(1f, 0.3f, 0.3f, 1f);
            _config.hoverColor = new Color(0.5f, 1f, 0.5f, 1f);
            _config.tiledColors = new[] { new Color(0.9f, 0.9f, 0.9f, 1f), new Color(0.75f, 0.75f, 0.75f, 1f) };

            // The board's cells lie at whole-number local positions, scaled as a dragged shape is.
            var map = Child(root, "Map", -3.2f, -2f);
            map.transform.localScale = Vector3.one * _config.draggingScale;
            _map = map.AddComponent<MapGenerator>();
            Set(_map, "size", new Vector2Int(9, 9));
            var cell = Child(assets, "DropObject");
            cell.AddComponent<SpriteRenderer>();
            // Smaller than a cell, so that a shape's cell never touches two board cells at once.
            Box(cell, 0.8f);
            cell.AddComponent<DropObject>();
            Child(cell, "Fill").AddComponent<SpriteRenderer>().gameObject.AddComponent<DropObjectAnimation>();
            Set(_map, "unitPrefab", cell);

            var background = Child(root, "Background", 0f, 1.2f).AddComponent<SpriteRenderer>();
            background.transform.localScale = Vector3.one * (9 * _config.draggingScale);
            var camera = Child(root, "Main Camera");
            camera.transform.localPosition = new Vector3(0, 0, -10);
            _camera = camera.AddComponent<Camera>();
            camera.AddComponent<Utils.CameraSizeAdjustment>().sprite = background;

            _spawner = Child(root, "ShapeSpawner").AddComponent<ShapeSpawner>();
            _container = Child(_spawner.gameObject, "Shapes").transform;
            _pivots = new[] { -2.4f, 0f, 2.4f }.Select(x => Child(_container.gameObject, "Pivot", x, -4.5f).transform).ToArray();
            Set(_spawner, "container", _container);
            Set(_spawner, "pivots", _pivots.Select(pivot => pivot.gameObject).ToArray());
            Set(_spawner, "prefabs", (shapes ?? DefaultShapes).Select(offsets => Shape(assets, offsets)).ToArray());

            var manager = Child(root, "GameManager").AddComponent<GameManager>();
            Set(manager, "gameConfig", _config);
            Set(manager, "mapGenerator", _map);
            Set(manager, "shapeSpawner", _spawner);

            var ui = Child(root, "UI").AddComponent<UIManager>();
            _inGame = Child(ui.gameObject, "InGameScreen").AddComponent<InGameScreen>();
            _score = Label(_inGame.gameObject, "Score", "0");
            Set(ui, "inGameScreen", _inGame);
            Set(_inGame, "scoreText", _score);
            _gameOver = Child(ui.gameObject, "GameOverScreen").AddComponent<GameOverScreen>();
            _gameOver.gameObject.SetActive(false);
            _gameOverScore = Label(_gameOver.gameObject, "Score", "0");
            var normal = Child(_gameOver.gameObject, "Normal");
            _best = Label(normal, "Best", "0");
            _newRecordGroup = Child(_gameOver.gameObject, "NewRecord");
            Set(_gameOver, "scoreText", _gameOverScore);
            Set(_gameOver, "maxScoreText", _best);
            Set(_gameOver, "newRecordText", Label(_newRecordGroup, "Best", "0"));
            Set(_gameOver, "normalGroupTransform", normal.transform);
            Set(_gameOver, "newRecordGroupTransform", _newRecordGroup.transform);

            root.SetActive(true);
            Engine.RunFrame();
        }

        private static Draggable Shape(GameObject assets, (int x, int y)[] offsets)
        {
            var shape = Child(assets, "Shape");
            var draggable = shape.AddComponent<Draggable>();
            var (width, height) = (offsets.Max(o => o.x) + 1, offsets.Max(o => o.y) + 1);
            var box = shape.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.offset = new Vector2((width - 1) / 2f, (height - 1) / 2f);
            shape.AddComponent<Rigidbody2D>();
            foreach (var (x, y) in offsets)
            {
                var cell = Child(shape, "Cell", x, y);
                var trigger = cell.AddComponent<DropTriggerObject>();
                Box(cell, 0.1f);
                Set(trigger, "_visualTransform", Child(cell, "Visual").AddComponent<SpriteRenderer>().transform);
            }
            return draggable;
        }

        private static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            child.transform.localPosition = new Vector3(x, y, 0);
            return child;
        }

        private static void Box(GameObject gameObject, float size)
        {
            var box = gameObject.AddComponent<BoxCollider2D>();
            box.size = new Vector2(size, size);
            box.isTrigger = true;
        }

        private static Text Label(GameObject parent, string name, string text)
        {
            var label = Child(parent, name).AddComponent<Text>();
            label.text = text;
            return label;
        }

        // As the engine's scene loader does: a serialized field is set by its name.
        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        #endregion

        #region Player
        /// <summary>Presses the pointer on the shape in slot 1 to 3; false when the slot is empty.</summary>
        public bool Press(int slot)
        {
            _held = SlotShape(slot);
            if (_held == null) return false;
            Input.mousePosition = _camera.WorldToScreenPoint(_held.transform.position);
            Input.mouseHeld = true;
            Engine.RunFrame();
            return true;
        }

        /// <summary>
        /// Moves the pointer in steps until the held shape's first cell lies over the board's cell at
        /// column, row, and holds it there until the shape has settled.
        /// </summary>
        public void MoveTo(float column, float row)
        {
            var from = _camera.ScreenToWorldPoint(Input.mousePosition);
            var to = _map.transform.position + new Vector3(column, row, 0) * _map.transform.localScale.x;
            for (var step = 1; step <= 10; step++)
            {
                Input.mousePosition = _camera.WorldToScreenPoint(Vector3.Lerp(from, to, step / 10f));
                Engine.RunFrame();
            }
            for (var frame = 0; frame < 600 && Vector3.Distance(_held.transform.position, to) > 0.01f; frame++) Engine.RunFrame();
            Engine.RunFrame();
        }

        /// <summary>Releases the pointer and runs frames until every animation has ended.</summary>
        public void Release()
        {
            Input.mouseHeld = false;
            Engine.RunFrame();
            while (DOTween.TotalPlayingTweens() > 0) Engine.RunFrame();
        }

        public string Execute(string line)
        {
            var words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case null:
                    return "";
                case "drag" when words.Length == 4 && int.TryParse(words[1], out var slot) && int.TryParse(words[2], out var column)
                                 && int.TryParse(words[3], out var row) && slot is >= 1 and <= 3 && column is >= 0 and <= 8 && row is >= 0 and <= 8:
                    if (!Press(slot)) return $"Slot {slot} has no shape.";
                    MoveTo(column, row);
                    var held = Display();
                    Release();
                    return held + "\n\n" + Display();
                case "surrender" when _inGame.gameObject.activeSelf:
                    _inGame.OnSurrenderButtonClick();
                    break;
                case "retry" when _gameOver.gameObject.activeSelf:
                    _gameOver.OnTryAgainButtonClick();
                    break;
                case "check":
                    _spawner.DebugCheckGameOver();
                    break;
                case "surrender":
                case "retry":
                    return "That button is not showing.";
                default:
                    return $"Unknown command: {line.Trim()}. Commands: drag SLOT COLUMN ROW (slot 1 to 3, column and row 0 to 8), surrender, retry, check, quit.";
            }
            Engine.RunFrame();
            return Display();
        }
        #endregion

        #region Display
        // '#' filled, '+' hover, 'x' invalid, '.' and ':' the two tile colours.
        public char Cell(int column, int row)
        {
            var cell = _map.transform.GetChild(column + row * _map.Size.x).gameObject;
            var color = cell.GetComponent<SpriteRenderer>().color;
            if (cell.GetComponentInChildren<DropObjectAnimation>(true).GetComponent<SpriteRenderer>().color.a > 0) return '#';
            if (color.Equals(_config.hoverColor)) return '+';
            if (color.Equals(_config.invalidColor)) return 'x';
            return color.Equals(_config.tiledColors[0]) ? '.' : ':';
        }

        private Draggable SlotShape(int slot) => _container.gameObject.GetComponentsInChildren<Draggable>()
            .FirstOrDefault(shape => Vector3.Distance(shape.transform.localPosition, _pivots[slot - 1].localPosition) < 0.01f);

        /// <summary>The cell offsets of the shape in slot 1 to 3, first cell first; null when empty.</summary>
        public (int x, int y)[] Slot(int slot)
        {
            var cells = SlotShape(slot)?.gameObject.GetComponentsInChildren<DropTriggerObject>();
            return cells?.Select(c => c.LocalPosition - cells[0].LocalPosition).Select(p => ((int)p.x, (int)p.y)).ToArray();
        }

        public string ScreenText => _inGame.gameObject.activeSelf
            ? $"Score: {_score.text}"
            : $"Game over. Score: {_gameOverScore.text}  Best: {_best.text}" + (_newRecordGroup.activeSelf ? "  New record!" : "");

        public string Display()
        {
            var rows = Enumerable.Range(0, _map.Size.y).Reverse()
                .Select(row => new string(Enumerable.Range(0, _map.Size.x).Select(column => Cell(column, row)).ToArray()));
            var slots = Enumerable.Range(1, 3).Select(slot => $"Slot {slot}: " + (Slot(slot) is { } cells ? string.Join(" ", cells) : "empty"));
            return string.Join("\n", rows.Concat(slots).Append(ScreenText));
        }
        #endregion
    }
}
