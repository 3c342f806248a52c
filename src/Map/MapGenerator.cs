/*
 * Builds a size.x by size.y grid of DropObject cells from a prefab, colours them in 3x3 blocks and
 * keeps a list of empty cells. When a cell reports a drop, its row, its column and its 3x3 block
 * are each checked. Cells of every fully filled group are gathered, each gathered cell gets Bingo,
 * and the score rises by the gathered count. The empty-cell list is rebuilt after generation,
 * after a reset and after each drop.
 */
using System.Collections.Generic;
using Config;
using Manager;
using Objects;
using UnityEngine;


namespace Map
{
    public class MapGenerator : MonoBehaviour
    {
        [SerializeField] private GameObject unitPrefab;
        [SerializeField] private Vector2Int size;
        /// <summary>
        /// Serialized, so it shows in the Inspector; holds the flat index x + y * size.x of each
        /// cell whose IsFill is false, e.g. on a 9-wide grid cell (2,1) is 11.
        /// </summary>
        [SerializeField] private List<int> _availableIndexList = new List<int>();
        
        /// <summary>
        /// Cleared at the start of each drop; a cell that completes two groups at once is added
        /// twice, so it scores twice and gets Bingo twice.
        /// </summary>
        private List<DropObject> _bingoList = new List<DropObject>();
        
        /// <summary>
        /// Stays empty until GenerateMap runs; indexed [x, y].
        /// </summary>
        private DropObject[,] _units = new DropObject[0,0];
        private Transform _transform;

        /// <summary>
        /// Read through the GameManager singleton, so it works only once that instance exists.
        /// </summary>
        private GameConfig GameConfig => GameManager.Instance.GameConfig;

        public Vector2Int Size => size;

        public List<int> AvailableIndexList => _availableIndexList;

        public void ResetMap()
        {
            // Needs GenerateMap from Start first.
            for (int x = 0; x < size.x; x++)
            {
                for (int y = 0; y < size.y; y++)
                {
                    _units[x,y].ResetState(true);
                }
            }
            CalculateAvailableSpots();
        }

        private void Awake()
        {
            _transform = transform;
        }

        private void Start()
        {
            GenerateMap();
        }

        private void GenerateMap()
        {
            _units = new DropObject[size.x,size.y];
            
            // y is the outer loop so object names follow the same row-major order as the index
            // list.
            for (int y = 0; y < size.y; y++)
            {
                for (int x = 0; x < size.x; x++)
                {
                    var obj = Instantiate(unitPrefab, _transform);
                    // One local unit per cell, with y growing upward from this object's origin.
                    obj.transform.localPosition = new Vector3(x,y,0);
                    var item = obj.GetComponent<DropObject>();
                    // OnItemDrop expects the dropped cell's x and y.
                    item.RegisterOnDrop(OnItemDrop);
                    item.SetColor(ColorByPosition(x,y));
                    obj.name= "DropObject_" + (x + y * size.x);
                    _units[x, y] = item;
                }
            }
            CalculateAvailableSpots();
        }

        /// <summary>
        /// Return values of the three checks are ignored; only what they append counts. Dropping
        /// the last empty cell of a row on a 9x9 grid adds 9 cells and 9 points.
        /// </summary>
        private void OnItemDrop(int x,int y)
        {
            _bingoList.Clear();
            CheckHorizontalLine(y);
            CheckVerticalLine(x);
            CheckBlock(x,y);
            _bingoList.ForEach(item => item.Bingo());
            ScoreManager.Instance.AddScore(_bingoList.Count);
            CalculateAvailableSpots();
            
        }

        /// <summary>
        /// The first pass exits on any empty cell, so a partial row adds nothing; the second pass
        /// appends all size.x cells.
        /// </summary>
        private bool CheckHorizontalLine(int y)
        {

            for (int x = 0; x < size.x; x++)
            {
                if (!_units[x,y].IsFill) return false;
            }
            
            for (int x = 0; x < size.x; x++)
            {
                _bingoList.Add(_units[x,y]);
            }
            return true;
        }
        
        private bool CheckVerticalLine( int x)
        {

            for (int y = 0; y < size.y; y++)
            {
                if (!_units[x,y].IsFill) return false;
            }
            
            for (int y = 0; y < size.y; y++)
            {
                _bingoList.Add(_units[x,y]);
            }
            return true;
        }

        /// <summary>
        /// The size parameter shadows the field and is the block edge. Integer division finds the
        /// block: x=4, y=7 gives block (1,2), covering x 3..5 and y 6..8, which must lie inside the
        /// grid.
        /// </summary>
        private bool CheckBlock(int x,int y,int size = 3)
        {
            var blockX = x / size;
            var blockY = y / size;
            var minX = blockX * size;
            var minY = blockY * size;
            var maxX = minX + size;
            var maxY = minY + size;

            // The x and y parameters are reused as loop variables, as their original values are no
            // longer needed.
            for (x = minX; x < maxX; x++)
            {
                for (y = minY; y < maxY; y++)
                {
                    if (!_units[x, y].IsFill)
                    {
                        return false;
                    }
                }
            }
            
            for (x = minX; x < maxX; x++)
            {
                for (y = minY; y < maxY; y++)
                {
                     _bingoList.Add(_units[x, y]);
                }
            }
            return true;
        }

        /// <summary>
        /// Scans row by row, so indices come out in ascending order.
        /// </summary>
        private void CalculateAvailableSpots()
        {
            _availableIndexList.Clear();
            for (int y = 0; y < size.y; y++)
            {
                for (int x = 0; x < size.x; x++)
                {
                    var item = _units[x, y];
                    if( item.IsFill) continue;
                    
                    _availableIndexList.Add(x + y * size.x);
                }
            }
        }

        private Color ColorByPosition(int x, int y, int size = 3)
        {
            // Colour is per block. With odd size, blockX + blockY * size has the parity of
            // blockX + blockY, so neighbouring blocks alternate: cell (4,1) is block (1,0) and
            // takes colour 1.
            var blockX = x / size;
            var blockY = y / size;
            return (blockX + blockY * size) % 2 == 0 ? GameConfig.tiledColors[0] : GameConfig.tiledColors[1];
        }
    }
}
