/*
 * Adds a SpriteRenderer to the block's own GameObject and keeps its sprite in step with the theme
 * service, redrawing it on every theme change. Dragging scales the block to 0.9 and moves it to
 * the Game_Effect layer with a high sorting order. On release it scales back, and the normal layer
 * and order return only once that tween finishes. DetachAndKill unparents the object, shrinks it
 * to zero after a delay and then calls the block's Destroy, which removes the theme listener.
 */
using Assets.Scripts.Framework.Services;
using UnityEngine;

namespace Assets.Scripts.Game.Component.Blocks
{
    internal class BlockRenderer
    {
        private const float DRAGSCALE = 0.9f;

        private const int DRAGSORTPOS = 1000;
        private const string SORTING_LAYER_NAME = "Game_Block";
        private const string SORTING_DRAG_LAYER_NAME = "Game_Effect";
        private readonly Block _block;
        private readonly GameObject _blockBase;
        private readonly Type _type;

        public BlockRenderer(Block block, Type blockType)
        {
            _type = blockType;
            _blockBase = block.gameObject;
            _blockBase.AddComponent<SpriteRenderer>();
            _block = block;
            ServiceLocator.GetThemeService().AddListener(OnThemeChanged);
            DrawBaseSprite();
        }

        public void Hit()
        {
        }

        public void SetDrag(bool isDragging)
        {
            if (isDragging)
            {
                // Cancelling first stops any scale tween still running, so the grow and shrink
                // tweens do not compete.
                LeanTween.cancel(_blockBase.gameObject);
                LeanTween.scale(_blockBase.gameObject, Vector3.one * DRAGSCALE, 0.2f)
                    .setEase(LeanTweenType.easeOutBack);
                SetSortingOrder(DRAGSORTPOS, true);
            }
            else
            {
                LeanTween.cancel(_blockBase.gameObject);
                LeanTween.scale(_blockBase.gameObject, Vector3.one, 0.2f)
                    .setEase(LeanTweenType.easeOutSine)
                    .setOnComplete(() =>
                    {
                        // Sorting is restored only when the tween completes, so the block stays on
                        // the drag layer until it has settled.
                        SetSortingOrder(_block.GetSortingIndex(), false);
                    });
            }
        }

        public void SetSortingOrder(int basePos)
        {
            SetSortingOrder(basePos, false);
        }

        public void Destroy()
        {
            ServiceLocator.GetThemeService().RemoveListener(OnThemeChanged);
            Object.Destroy(_blockBase);
        }

        private void SetSortingOrder(int baseOrder, bool isDragging)
        {
            if (_blockBase.GetComponent<SpriteRenderer>() == null)
            {
                return;
            }
            // The stored order is one above the base, e.g. a base of 5 becomes 6 and the drag
            // position 1000 becomes 1001.
            _blockBase.renderer.sortingOrder = baseOrder + 1;
            _blockBase.renderer.sortingLayerName = isDragging ? SORTING_DRAG_LAYER_NAME : SORTING_LAYER_NAME;
        }

        private void DrawBaseSprite()
        {
            var blockBaseSprite = _blockBase.GetComponent<SpriteRenderer>();
            blockBaseSprite.sprite = ServiceLocator.GetThemeService().GetBlockSprite(_type);
        }

        private void OnThemeChanged()
        {
            DrawBaseSprite();
        }

        public void DetachAndKill(float delay)
        {
            // Unparenting means the shrinking object no longer moves with its former GridBlock.
            _blockBase.transform.parent = null;
            LeanTween.scale(_blockBase, Vector3.zero, 0.25f)
                .setDelay(delay)
                .setEase(LeanTweenType.easeInBack)
                .setOnComplete(_block.Destroy);
        }
    }
}
