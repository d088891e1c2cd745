/*
 * Keeps a singleton reference set in Awake and writes the score and the challenge score into their
 * labels as decimal text.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;

public class TopPanel : MonoBehaviour
{

	public static TopPanel Instance;

	public Text ScoreLabel;
	public Text ChallengeScoreLabel;

	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
		
	}

	public void SetScore (long value)
	{
		ScoreLabel.text = value.ToString ();
	}

	public void SetChallengeScore (int value)
	{
		
		ChallengeScoreLabel.text = value.ToString ();
	}
	
}
