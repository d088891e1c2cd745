/*
 * Picks piece shapes at random, in proportion to each entry's Weight; the weights are summed once
 * in the constructor.
 */
using System;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Data;
using UnityEngine;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

namespace Assets.Scripts.Game.Component.Pieces {
internal class PieceGenerator {
    private readonly PieceData[] _pieceData;
    private readonly int _totalWeight;

    public PieceGenerator(PieceData[] pieceData) {
        _pieceData = pieceData;
        for (int i = 0; i < pieceData.Length; i++) {
            _totalWeight += pieceData[i].Weight;
        }
    }

    public Type[][] GeneratePiece() {
        int val = GetWeightedRandom();
        return _pieceData[val].Piece;
    }

    private int GetWeightedRandom() {
        // Random.Range with int arguments excludes the upper bound. Weights 3, 1, 6 (total 10) map
        // rolls 0..2 to entry 0, roll 3 to entry 1, and rolls 4..9 to entry 2.
        int rand = UnityEngine.Random.Range(0, _totalWeight);
        for (int i = 0; i < _pieceData.Length; i++) {
            if (rand < _pieceData[i].Weight) {
                return i;
            }
            rand -= _pieceData[i].Weight;
        }
        throw new Exception("Weighted random screwed up.");
    }
}
}
