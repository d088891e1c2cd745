/*
 * Builds the friends score board. On each Facebook SCORE_UPDATE event it fetches scored friends,
 * clears the grid and adds one FriendScoreItem copy per friend, then scrolls back to the left
 * edge. Each row first gets a shortened name and the score; its picture is filled in when the
 * picture request returns.
 */
using System;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Facebook;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Picture;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score;
using UnityEngine;
using UnityEngine.UI;

public class FriendsPanel : MonoBehaviour
{
    public static FriendsPanel Instance;
    public Image Background;
    public GameObject FriendItem; //Friendsboard shown at GameOver and MainScreen
    public GameObject FriendsGrid;
    public GameObject ScrollContainer;

    private void Awake()
    {
        Instance = this;
        ServiceLocator.GetFacebook().AddListener(FacebookEvent.SCORE_UPDATE, SetFriendsList);
    }

    // Use this for initialization
    private void Start()
    {
    }

    //Scroll the Friendsboard to left when re-shown
    private void ResetScroll()
    {
        ScrollContainer.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
    }

    //Get list of Friends
    private void SetFriendsList()
    {
        ServiceLocator.GetFacebook().GetScoredFriends(true, (friends) =>
        {
            ClearPrevious();
            for (int i = 0; i < friends.Length; i++)
            {
                DrawScoreItem(friends[i]);
            }
        }, () =>
        {
        });

        // Runs right after the request is issued, not inside its callback, so it can happen before
        // the rows are replaced.
        ResetScroll();
    }

    private void DrawScoreItem(ScoredFBUser fbUser)
    {
        var scoreItemGo = (GameObject) Instantiate(FriendItem.gameObject);
        scoreItemGo.transform.SetParent(FriendsGrid.transform, false);
        var scoreItem = scoreItemGo.GetComponent<FriendScoreItem>();
        // Drops the last space-separated word, so "A B C" becomes "A B", while a name with no
        // space is kept whole.
        string[] sName = fbUser.Name.Split(' ');
        string firstName = string.Empty;
        if (sName.Length > 1)
        {
            for (int i = 0; i < sName.Length - 1; i++) 
            {
                firstName += sName[i];
                if(i != sName.Length - 2)
                {
                    firstName += " ";
                }
            }
        }
        else
            firstName = fbUser.Name;
        scoreItem.init(firstName, fbUser.Score.ToString(), null);

        fbUser.GetPicture((picture) =>
        {
            scoreItem.SetPicture(picture);
        }, () =>
        {
        });
    }

    //Clear Friends list
    private void ClearPrevious()
    {
        foreach (Transform child in FriendsGrid.transform)
        {
            // Destroy takes effect at the end of the frame, so old rows still count as children
            // until then.
            Destroy(child.gameObject);
        }
    }
}
