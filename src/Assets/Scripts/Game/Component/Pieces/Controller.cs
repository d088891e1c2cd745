/*
 * Drives drag-and-drop of pieces from the mouse each frame. A press with nothing held raycasts
 * from the camera to pick a Piece and calls Hold, and while held the piece follows the pointer. On
 * release the piece is placed if the board accepts it; otherwise it goes into the trash when the
 * pointer is over it and there is room, or else it is sent back with Cancel. Trash hover state
 * comes from UI events registered in Init and removed in Destroy.
 */
using Assets.Scripts.Framework.Bridge;
using Assets.Scripts.Framework.Services;
using AudioService = Assets.Scripts.Framework.Services.AudioService;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Game.Component.Pieces {
internal class Controller : MonoBehaviour {
    private Board _board;
    private Piece _holding;

    public void Init(Board aBoard) {
        _board = aBoard;
        UIBridge.AddListener(UIEvent.TrashEnter, OnPointerEnterTrash);
        UIBridge.AddListener(UIEvent.TrashExit, OnPointerExitTrash);
    }

    public void Destroy() {
        UIBridge.RemoveListener(UIEvent.TrashEnter, OnPointerEnterTrash);
        UIBridge.RemoveListener(UIEvent.TrashExit, OnPointerExitTrash);
    }

    private bool PieceInTrash;
    private void OnPointerEnterTrash(Dictionary<string, object> e = null) {
        PieceInTrash = true;
    }
    private void OnPointerExitTrash(Dictionary<string, object> e = null) {
        PieceInTrash = false;
    }
    /// <summary>
    /// Lets outside code abort a drag; Cancel sends the piece back to its start position.
    /// </summary>
    public void DropPieceIfHolding() {
        if (_holding == null) {
            return;
        }

        _holding.Cancel();
        _holding = null;
    }

    private bool CheckPointerOnTrash() {
        if (!PieceInTrash) {
            return false;
        }

        // A full trash publishes TrashDrop and reports false, so Update then cancels the piece
        // instead.
        if (!ServiceLocator.GetPieceTrashService().HasFreeSpace()) {
            UIBridge.PublishEvent(UIEvent.TrashDrop);
            return false;
        }

        _holding.RemoveFromPieceTray();
        _board.OnPieceRemovedFromTray();
        PieceInTrash = false;
        ServiceLocator.GetPieceTrashService().UseSpace(1);
        ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.CLICK);

        return true;
    }

    private void Update() {
        // Unity's bool conversion on _holding treats a destroyed piece as absent as well as a null
        // one.
        if (!_holding && Input.GetMouseButtonDown(0)) {
            // Create Ray from Camera
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100f)) {
                _holding = hit.transform.gameObject.GetComponent<Piece>();
                if (_holding) {
                    _holding.Hold();
                }
            }
        }

        if (!_holding) {
            return;
        }

        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        _holding.SetPosition(new Vector3(pos.x, pos.y, 0));
        // _holding is cleared on every release, whatever the outcome, so the next press can pick a
        // new piece.
        if (Input.GetMouseButtonUp(0)) {
            // If placement is available
            if (_board.IsPlacementAvailable(_holding)) {
                _holding.Place();
                ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.MOVE_SUCCESS);
                _board.OnPiecePlaced();
            } else if (!CheckPointerOnTrash() && _holding != null) {
                _holding.Cancel();
                ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.MOVE_FAIL);
            }
            _holding = null;
        }
    }
}
}
