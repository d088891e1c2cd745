/*
 * Represents one board cell: a sprite base with a thin box collider that holds at most one Block,
 * plus a dirty flag set whenever a block is added. Grid reads and clears the flag around each line
 * check and stores a per-hit distance here. The cell keeps its sprite in step with the theme
 * service until Destroy unregisters it.
 */
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Component.MBus;
using UnityEngine;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

namespace Assets.Scripts.Game.Component.Grid
{
    public class GridBlock : MonoBehaviour
    {
        private Block _block;
        private float _distance;
        private int _gridX;
        private int _gridY;
        private bool _isDirty;
        private Grid _parent;
        private float _size;
        public void Init(int x, int y, float cubesize, float spacing, Grid aParent)
        {
            _parent = aParent;
            _gridX = x;
            _gridY = y;
            _size = cubesize;
            BoxCollider col = gameObject.AddComponent<BoxCollider>();
            // Collider side is cubesize * (1 + spacing), so cube size 1 and spacing 0.1 give 1.1.
            // The 0.1 depth is what the forward ray in Piece.CheckAvailable hits.
            col.size = new Vector3(_size*(1 + spacing), _size*(1 + spacing), .1f);
            StaticBatchingUtility.Combine(new[] {gameObject}, aParent.gameObject);
            var sr = gameObject.AddComponent<SpriteRenderer>();
            sr.sortingLayerName = "Game_Grid";
            sr.sprite = ServiceLocator.GetThemeService().GetBaseSprite();
            // Registered here and removed in Destroy, so a cell removed by any other route keeps
            // this listener.
            ServiceLocator.GetThemeService().AddListener(OnThemeChanged);
        }
        private void OnThemeChanged()
        {
            var spriteRender = gameObject.GetComponent<SpriteRenderer>();
            spriteRender.sprite = ServiceLocator.GetThemeService().GetBaseSprite();
        }
        public void SetDistanceToEvent(float dist)
        {
            _distance = dist;
        }
        public float GetDistanceToEvent()
        {
            return _distance;
        }
        public int GetX()
        {
            return _gridX;
        }
        public int GetY()
        {
            return _gridY;
        }
        public bool IsAvailable(Block aBlock)
        {
            // The block argument is not consulted: the cell is available exactly when it is empty.
            return (_block == null);
        }
        public void Clean()
        {
            _isDirty = false;
        }
        public bool IsDirty()
        {
            return _isDirty;
        }
        public void AddBlock(Block childBlock)
        {
            // Marks the cell as part of the latest move for Grid.HitBlocks, until Grid.CleanDirt
            // clears it.
            _isDirty = true;
            _block = childBlock;
            _block.SetPositionInParent(_gridX, _gridY);
        }
        public void RemoveBlock(Block childBlock)
        {
            // Only clears when the same block asks, so a removal from an old block cannot empty a
            // cell that has since taken a new one.
            if (_block == childBlock)
            {
                _block = null;
            }
        }
        public bool HasBlock()
        {
            return (_block != null);
        }
        public void Hit()
        {
            if (HasBlock())
            {
                _block.Hit();
            }
        }
        public Grid GetGrid()
        {
            return _parent;
        }
        public void Destroy()
        {
            if (_block != null)
            {
                _block.Destroy();
            }
            ServiceLocator.GetThemeService().RemoveListener(OnThemeChanged);
            Destroy(gameObject);
        }
        public Type GetBlockType()
        {
            return _block != null ? _block.GetBlockType() : Type.Empty;
        }
    }
}
