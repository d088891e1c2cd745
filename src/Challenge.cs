/*
 * Declares what a challenge provider offers: a seed, a score that can be read, set and listened
 * to, and an in-challenge flag.
 */
using System;

using Assets.Scripts.Framework.Services;

public interface Challenge : Provider {

    int GetChallengeSeed ();
    int GetScore ();
    void SetScore(int value);
    void SetIsInChallenge(bool value);
    bool IsInChallenge();
    void AddScoreListener(Action<int> listener);
    void RemoveScoreListener(Action<int> listener);
}
