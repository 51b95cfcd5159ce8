/*
 * Shows a scrollable high-score card with one pre-made row per possible entry, filled either from
 * scores saved locally per difficulty or from a leaderboard fetched over HTTP in pages of ten. One
 * persistent instance is reached through Instance, and Awake caches the card's child objects.
 * CreateDataRows or GetDataRows must fill the shared row array before any Show, because ClearList
 * and the row writers index straight into it. Show records the board to display, blanks the rows,
 * starts local or network filling, and then waits until the card is hidden. Static helpers save
 * and load local patrol scores and best challenge times.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class Highscores : MonoBehaviour
{
	/// <summary>
	/// One table entry. index is its zero-based row. Patrol boards display score and challenge
	/// boards display time. deviceID and gameID are only set from leaderboard data, where they mark
	/// the player's own rows.
	/// </summary>
	public class ScoreClass
	{
		public int index;
		public int score;
		public float time;
		public int gameID;
		public DateTime date = new DateTime();
		public string deviceID = string.Empty;
		public string name = "---";
	}

	/// <summary>
	/// Sizes the row array, both score arrays and the number of local scores kept per difficulty.
	/// </summary>
	private int m_maxHighScores = 1000;
	private int m_rowsCreated = 0;
	/// <summary>
	/// CreateDataRows waits one frame after each batch of this many rows.
	/// </summary>
	private int m_rowInstantiateRate = 10; // for creating new cards on the fly
	/// <summary>
	/// Local vertical spacing between rows, which run downward from y 256.
	/// </summary>
	private int m_rowHeight = 50;

	public enum e_Mode { Local, Network};
	private e_Mode m_mode = e_Mode.Local;
	private GameSettings.e_GameType m_gameType = GameSettings.e_GameType.Patrol;
	private GameSettings.e_Difficulty m_difficulty = GameSettings.e_Difficulty.Easy;
	private int m_gameIndex = 0;
	/// <summary>
	/// Id of the game just played. A network row carrying the same positive gameID gets the
	/// highlight bar.
	/// </summary>
	private int m_gameID = 0;
	private int m_pageNum = 0;
	/// <summary>
	/// One-based rank to scroll to and highlight on a network board, where -1 means none. It is
	/// reset whenever the difficulty or board changes.
	/// </summary>
	private int m_rank = -1;

	Transform HighScoreCard;
	Transform m_content = null;
    GameObject m_rowHighlight = null;
	GameObject m_buttons = null;
	GameObject m_backButton = null;
	GameObject m_nextButton = null;
	tk2dSlicedSprite[] m_difficultyButtons = null;

	tk2dUIScrollableArea m_scrollArea = null;

	private bool m_inited = false;
	private tk2dTextMesh m_title;
	private ScoreClass[] m_highScoreList;
	public GameObject m_dataRowObj;
	/// <summary>
	/// Static so rows created once are shared by later instances. Awake rebuilds it from the card's
	/// children when it is null.
	/// </summary>
	private static Transform[] m_dataRowObjs = null;

    public static string pkMb64p3 = "lthJae/kP2IYH/RcEgsvHmDCV69uxGT46U1wbm8T8H5GPpSrIAfxRxet8odXuKGcRaRhtoeasXgTd4ZaCULmTivaU1";

    static Highscores instance;
    /// <summary>
    /// Lookup order is the cached reference, then a scene object named HighScores, then a fresh
    /// copy of the HighScores prefab from Resources.
    /// </summary>
    public static Highscores Instance
    {
        get
        {
            if(instance == null)
            {
				GameObject go = GameObject.Find("HighScores");
				if(go)
				{
					instance = go.GetComponent<Highscores>();
				}
			}

			if(instance == null)
			{
				Debug.Log("Resource load: HighScores");
				GameObject go = Instantiate(Resources.Load("HighScores", typeof(GameObject))) as GameObject;
				instance = go.GetComponent<Highscores>();
			}
            return instance;
        }
    }

	public int m_minHighScore = 0;

    public void OnApplicationQuit()
    {
        // Drops the static reference so it is not kept past quit.
        instance = null;
    }

    /// <summary>
    /// A value of 1 gives "patrol" and every other value gives "mission".
    /// </summary>
    static string GetGameTypeString(int gameType)
    {
        string type = "mission";

        if (gameType == 1)
            type = "patrol";

        return type;
    }

    // Use this for initialization
    void Awake ()
    {
		Highscores[] objs = FindObjectsOfType(typeof(Highscores)) as Highscores[];

		// A second copy that has not initialised removes its own game object, so the first copy
		// stays the one in use.
		if(objs.Length > 1 && !m_inited)
		{
			Destroy(this.gameObject);
		}
		DontDestroyOnLoad(this);

		if(m_inited)
		{
			return;
		}

		// Child paths are fixed. A missing child makes the lookup or the GetComponent call fail
		// here.
		HighScoreCard = transform.FindChild("HighScoreCard");
		m_scrollArea = HighScoreCard.FindChild("HighScoreList/ScrollableArea").GetComponent<tk2dUIScrollableArea>();
		m_content = HighScoreCard.FindChild("HighScoreList/ScrollableArea/Scores");
		m_title = HighScoreCard.FindChild("TopBar/TitleBar/Title").GetComponent<tk2dTextMesh>();
		m_buttons = HighScoreCard.FindChild("Buttons").gameObject;
        m_rowHighlight = m_content.transform.FindChild("RowHighlight").gameObject;

		m_backButton = m_buttons.transform.FindChild("BackButton").gameObject;
		m_nextButton = m_buttons.transform.FindChild("NextButton").gameObject;

		// The four buttons are children named "0" to "3", and SetDifficultyButtons matches them by
		// casting the index to e_Difficulty.
		m_difficultyButtons = new tk2dSlicedSprite[4];
		Transform bt = HighScoreCard.FindChild("TopBar/DifficultyButtons");
		for(int i = 0; i < 4; i++)
		{
			m_difficultyButtons[i] = bt.FindChild(i.ToString()).GetComponent<tk2dSlicedSprite>();
		}

		// find the data rows
		if(m_dataRowObjs == null)
		{
			// Set here, as the copy made from the prefab is not yet the instance while it wakes.
			instance = this;
			// GetDataRows only finds rows that already exist under the content; any it cannot find
			// stay null.
			GetDataRows();
		}

		m_inited = true;
		// The card starts hidden until a Show call turns it on through ClearList.
		Hide ();
    }

	IEnumerator PickDifficulty(GameSettings.e_Difficulty difficulty)
	{
		// Clearing the rank means the reload neither highlights a row nor scrolls to one.
		m_rank = -1;
		m_difficulty = difficulty;
		ClearList();
		SetDifficultyButtons();
		if(m_mode == e_Mode.Local)
		{
			yield return StartCoroutine(ShowLocal());
		}else{
			yield return StartCoroutine(ShowNetwork(m_rank));
		}
	}

	public void EasyButtonPressed()
	{
		StartCoroutine(PickDifficulty(GameSettings.e_Difficulty.Easy));
	}

	public void MediumButtonPressed()
	{
		StartCoroutine(PickDifficulty(GameSettings.e_Difficulty.Medium));
	}

	public void HardButtonPressed()
	{
		StartCoroutine(PickDifficulty(GameSettings.e_Difficulty.Hard));
	}
	
	public void SimButtonPressed()
	{
		StartCoroutine(PickDifficulty(GameSettings.e_Difficulty.Sim));
	}

	/// <summary>
	/// Index 0 is the patrol board and 1 to ChallengeCount are the challenge boards. For example,
	/// pressing Back at index 0 clamps to 0 and stays on Patrol. The reload always goes to the
	/// network because the arrows are only shown in network mode.
	/// </summary>
	IEnumerator CycleList(int offset)
	{
		m_rank = -1;
		m_gameIndex += offset;
		
		m_gameIndex = Mathf.Clamp(m_gameIndex, 0, ChallengeMenu.ChallengeCount);

		if(m_gameIndex == 0)
		{
			m_gameType = GameSettings.e_GameType.Patrol;
		}else{
			m_gameType = GameSettings.e_GameType.Challenge;
		}

		AbleArrowButtons();
		SetDifficultyButtons();
		SetTitleText();
		ClearList();
		
		yield return StartCoroutine(ShowNetwork(m_rank));
	}

	public void NextButtonPressed()
	{
		StartCoroutine(CycleList(1));
	}
	
	public void BackButtonPressed()
	{
		StartCoroutine(CycleList(-1));
	}

	void SetDifficultyButtons()
	{
		// The selected difficulty gets the tinted colour, and the others get white at reduced
		// alpha.
		Color bright = new Color(208/255f, 249/255f, 1f,1f);
		Color grayed = new Color(1f,1f,1f,187/255f);

		for(int i = 0; i < 4; i++)
		{
			if(m_difficulty == (GameSettings.e_Difficulty)i)
			{
				m_difficultyButtons[i].color = bright;
			}else{
				m_difficultyButtons[i].color = grayed;
			}
		}
	}
	
	/// <summary>
	/// Writes into the row at score.index, labelled one-based, so index 4 shows "5:". Patrol boards
	/// format score with group separators and challenge boards format time through Clock. Any other
	/// game type leaves the score blank. Local rows put the date in the Name column. Network rows
	/// show the name, turn green for this device's scores, and move the highlight to the row from
	/// the game just played.
	/// </summary>
	void SetDataRowText(ScoreClass score)
	{
		Transform drow = m_dataRowObjs[score.index];
		
		ScoreCard.SetDataText(drow, "Index", (score.index+1).ToString() + ":");
		
		string score_str = string.Empty;
		if(m_gameType == GameSettings.e_GameType.Patrol)
		{
			score_str = score.score.ToString("N0");
		}else if(m_gameType == GameSettings.e_GameType.Challenge){
			score_str = Clock.TimeToString(score.time, true);
		}
		
		ScoreCard.SetDataText(drow, "Score", score_str);
		
		Color rowcolor = Color.white;
		
		if(m_mode == e_Mode.Local)
		{
			ScoreCard.SetDataText(drow, "Name", score.date.ToString());
		}else{
			ScoreCard.SetDataText(drow, "Name", score.name);
			
			if(score.deviceID == SystemInfo.deviceUniqueIdentifier)
			{
				rowcolor = new Color(111/255f, 1f, 0);
			}
			
			// A gameID of 0 means the entry carries no game, so it never matches.
			if(score.gameID > 0)
			{
				if(score.gameID == m_gameID)
				{
					HighlightRow(drow);
				}
			}
		}
		
		ColorRow(drow.gameObject, rowcolor);
	}

	/// <summary>
	/// For example, network mode on challenge index 3 gives "worldwide Leader board: Challenge 3".
	/// Local mode always says patrol whatever the game type.
	/// </summary>
	void SetTitleText()
	{
		string title = string.Empty;
        if (m_mode == e_Mode.Local)
        {
            title = "Local Patrol High Scores";
        }
        else
        {
            title = "worldwide Leader board: " + m_gameType.ToString();

            if (m_gameType == GameSettings.e_GameType.Challenge)
            {
                title += " " + m_gameIndex.ToString();
            }
        }

		m_title.text = title;
	}


	/// <summary>
	/// Back shows only on network challenge boards. Next shows on the network patrol board and on
	/// challenge boards before the last one; with five challenges, Next hides at index 5.
	/// </summary>
	void AbleArrowButtons()
	{
        m_backButton.SetActive(m_mode == e_Mode.Network && m_gameType == GameSettings.e_GameType.Challenge);
        m_nextButton.SetActive(m_mode == e_Mode.Network && (m_gameType == GameSettings.e_GameType.Patrol || m_gameIndex < ChallengeMenu.ChallengeCount));
	}

	/// <summary>
	/// The appended counter is the suffix GetDataRows searches for when rebuilding the array. The
	/// index label is one-based because the counter has already been incremented.
	/// </summary>
	Transform AddDataRow(Vector3 pos)
	{
		Transform drow = Instantiate(m_dataRowObj).transform;
		drow.parent = m_content;
		drow.name = drow.name + " " + m_rowsCreated.ToString();
		drow.localPosition = pos;
		m_dataRowObjs[m_rowsCreated] = drow;
		m_rowsCreated++;

		ScoreCard.SetDataText(drow, "Index", m_rowsCreated.ToString()+":");

		return drow;
	}

	void GetDataRows()
	{
		m_dataRowObjs = new Transform[m_maxHighScores];

		// get each row
		for(int i = 0; i < m_maxHighScores; i++)
		{
			m_dataRowObjs[i] = m_content.FindChild("HighScoreDataRow(Clone) " + i);
		}
	}

	/// <summary>
	/// Returns at once if the array already exists. Row n sits at y 256 - 50n, so row 2 is at 156.
	/// With 1000 rows this takes 100 frames, after which the scroll area's content length is
	/// measured once.
	/// </summary>
	public IEnumerator CreateDataRows()
	{
		if(m_dataRowObjs != null)
		{
			yield break;
		}

		Debug.Log("Creating DataRows");

		m_dataRowObjs = new Transform[m_maxHighScores];
		
		Vector3 pos = new Vector3(0, 256, 0);
		while(m_rowsCreated < (m_maxHighScores-1))
		{
			for(int i = 0; i < m_rowInstantiateRate; i++)
			{
				AddDataRow(pos);
				
				pos.y -= m_rowHeight;
				
				if(m_rowsCreated >= m_maxHighScores)
				{
					break;
				}
			}
			yield return 0;
		}

		m_scrollArea.ContentLength = m_scrollArea.MeasureContentLength();
		yield return 0;
	}

	/// <summary>
	/// Shows the card and blanks the name and score of every row, keeping the index labels. It
	/// fails if any row slot is null.
	/// </summary>
	void ClearList()
	{
		HighScoreCard.gameObject.SetActive(true);
		SetTitleText();


		m_rowHighlight.SetActive(false);

		for(int i = 0; i < m_maxHighScores; i++)
		{
			ScoreCard.SetDataText(m_dataRowObjs[i], "Name", string.Empty);
			ScoreCard.SetDataText(m_dataRowObjs[i], "Score", "---");
			ColorRow(m_dataRowObjs[i].gameObject, Color.white);
		}

		m_scrollArea.Value = 0f;
	}

	/// <summary>
	/// Recolours every text mesh under the row.
	/// </summary>
	void ColorRow(GameObject dataRow, Color color)
	{
		tk2dTextMesh[] texts = dataRow.GetComponentsInChildren<tk2dTextMesh>();
		foreach(tk2dTextMesh text in texts)
		{
			text.color = color;
		}
	}

    /// <summary>
    /// Sits 6 units above the row and at z -5, in front of the row text.
    /// </summary>
    void HighlightRow(Transform dataRow)
    {
        m_rowHighlight.SetActive(true);
        Vector3 pos = new Vector3(0, dataRow.localPosition.y + 6, -5);
        m_rowHighlight.transform.localPosition = pos;
	}

	IEnumerator ShowNetwork(int rank)
	{
		// With no connection the card is hidden, which also ends the wait loop in Show.
		yield return StartCoroutine(Database.Instance.CheckNetworkConnection(true));

		if(Database.Instance.m_connected != true)
		{
			Debug.Log("no connection");
			Hide();
			yield break;
		}
		m_mode = e_Mode.Network;

		// For example, rank 100 of 1000 highlights row 99 and scrolls to 0.099. The highlight is
		// placed before any data arrives, and SetDataRowText may move it later by gameID.
		if(rank > 0 && rank <= m_maxHighScores)
		{
			float scrollPercent = (float)(rank-1) / m_maxHighScores;
			HighlightRow(m_dataRowObjs[rank-1]);
			m_scrollArea.Value = scrollPercent;
		}else{

			m_scrollArea.Value = 0f;
		}
		
		yield return StartCoroutine(GetAllLeaderboardScores(m_difficulty, m_gameType, m_gameIndex));
	}

	IEnumerator ShowLocal()
	{
		m_mode = e_Mode.Local;

		// get local scores
		m_highScoreList = GetLocalHighScores(m_difficulty);

		// for each
		for(int i = 0; i < m_highScoreList.Length; i++)
		{
			if(m_highScoreList[i] != null)
			{
				SetDataRowText(m_highScoreList[i]);
			}
		}
		yield return 0;
	}

	/// <summary>
	/// Filling runs in its own coroutine. This one only returns once the card is inactive, through
	/// Hide or a failed connection check.
	/// </summary>
	public IEnumerator Show(e_Mode mode, GameSettings.e_Difficulty difficulty, GameSettings.e_GameType gameType, int gameIndex, int rank, int gameID)
	{
		m_mode = mode;
		m_difficulty = difficulty;
		m_gameType = gameType;
		m_gameIndex = gameIndex;
		m_gameID = gameID;
		m_rank = rank;

		AbleArrowButtons();
		SetDifficultyButtons();
		ClearList();

		if(mode == e_Mode.Local)
		{
			StartCoroutine(ShowLocal());
		}else{
			StartCoroutine(ShowNetwork(rank));
		}

		while(HighScoreCard.gameObject.activeSelf)
		{
			yield return 0;
		}
	}

	public IEnumerator Show(e_Mode mode, GameSettings.e_Difficulty difficulty, int rank, int gameID)
	{
		// The patrol board, index 0.
		yield return StartCoroutine(Show(mode, difficulty, GameSettings.e_GameType.Patrol, 0, rank, gameID));
	}

	public IEnumerator Show(e_Mode mode)
	{
		// Easy difficulty, with no rank and no game to highlight.
		yield return StartCoroutine(Show(mode, GameSettings.e_Difficulty.Easy, -1, 0));
	}
	
	public void Hide()
	{
		HighScoreCard.gameObject.SetActive(false);
	}

	/// <summary>
	/// A zero total is not saved. The new score joins the saved list for the current difficulty,
	/// and the list is sorted high to low and cut to m_maxHighScores. It is stored as two parallel
	/// lists: scores, and dates as ToBinary longs. LoadLocalHighScores goes through Instance, so
	/// instance is set before its limit is read here.
	/// </summary>
	public static void SaveLocalPatrolScore()
	{
		int score = ScoreCard.GetTotalScore();
		if(score == 0)
		{
			return;
		}


		Debug.Log("Saving local high score " + score);

		List<ScoreClass> list = LoadLocalHighScores(GameSettings.Difficulty);

		ScoreClass scoreObj = new ScoreClass();
		scoreObj.date = System.DateTime.Now;
		scoreObj.score = score;

		list.Add(scoreObj);
		// OrderByDescending is stable, so an equal score ranks below older ones.
		list = list.OrderByDescending(o=>o.score).ToList();

		List<int> scoreBank = new List<int>();
		List<long> dateBank = new List<long>();
		
		for(int i = 0; i < list.Count; i++)
		{
			if(i >= instance.m_maxHighScores)
				break;
			scoreBank.Add(list[i].score);
			dateBank.Add(list[i].date.ToBinary());
		}

		ES2.Save(scoreBank, GameSettings.Difficulty.ToString() + "_scores");
		ES2.Save(dateBank, GameSettings.Difficulty.ToString() + "_dates");
	}

	/// <summary>
	/// A lower time is better, and a stored 0 means no time yet. With a best of 62.5, a new 58 is
	/// saved and a new 70 is not.
	/// </summary>
	public static void SaveLocalChallengeScore(float time)
	{
		if(time == 0)
		{
			return;
		}

		Debug.Log("Saving local Challenge high score " + time);
		int mission = GameSettings.GetGameIndex();
		float bestTime = GetChallengeBestTime(mission, GameSettings.Difficulty);

		if(bestTime == 0 || time < bestTime)
		{
			string key = GetChallengeScoreSavePath(mission, GameSettings.Difficulty);
			ES2.Save(time, key);
		}
	}

	static string GetChallengeScoreSavePath(int gameIndex, GameSettings.e_Difficulty difficulty)
	{
		// For example, index 3 with difficulty value 2 gives "ChallengeScores/3/2".
		return "ChallengeScores/" + gameIndex.ToString() + "/" + ((int)difficulty).ToString();
	}

	public static string GetChallengeBestTimeString(int gameIndex, GameSettings.e_Difficulty difficulty)
	{
		float time = GetChallengeBestTime(gameIndex, difficulty);
		
		string time_str = "N/A";
		if(time > 0)
		{
			time_str = Clock.TimeToString(time, true);
		}		
		return time_str;
	}

	public static float GetChallengeBestTime(int gameIndex, GameSettings.e_Difficulty difficulty)
	{
		string key = GetChallengeScoreSavePath(gameIndex, difficulty);
		if(ES2.Exists(key))
		{
			return ES2.Load<float>(key);
		}
		// Zero stands for no recorded time, which GetChallengeBestTimeString shows as "N/A".
		return 0;
	}
	
	/// <summary>
	/// Returns an empty list when nothing is saved. Dates are read by the same index as scores, so
	/// both lists must be written together, as SaveLocalPatrolScore does.
	/// </summary>
	public static List<ScoreClass> LoadLocalHighScores(GameSettings.e_Difficulty difficulty)
	{
		List<ScoreClass> highScores = new List<ScoreClass>();
		if(!ES2.Exists(difficulty.ToString() + "_scores"))
		{
			return highScores;
		}

		List<int> scores = ES2.LoadList<int>(difficulty.ToString() + "_scores");
		List<long> datesBin = ES2.LoadList<long>(difficulty.ToString() + "_dates");

		// for each
		for(int i = 0; i < scores.Count && i < Instance.m_maxHighScores; i++)
		{
			ScoreClass hs = new ScoreClass();
			hs.index = i;
			hs.date = DateTime.FromBinary(datesBin[i]);
			hs.score = scores[i];
			highScores.Add(hs);
		}
		return highScores;
	}

	/// <summary>
	/// Returns an array of the full row count, with null after the loaded entries.
	/// </summary>
	static ScoreClass[] GetLocalHighScores(GameSettings.e_Difficulty difficulty)
	{
		List<ScoreClass> list = LoadLocalHighScores(difficulty);

		// fill out the rest of the array;
		ScoreClass[] returnList = new ScoreClass[Highscores.Instance.m_maxHighScores];
		for(int i = 0; i < list.Count; i++)
		{
			returnList[i] = list[i];
		}
		return returnList;
	}

    public IEnumerator GetAllLeaderboardScores()
    {
		yield return StartCoroutine(GetAllLeaderboardScores(m_difficulty, m_gameType, m_gameIndex));
    }

	/// <summary>
	/// Requests pages of ten starting at 0; with 1000 slots that is at most 100 requests. A short,
	/// empty or failed page leaves null slots, and the first null ends the fetch. Each call
	/// replaces m_highScoreList.
	/// </summary>
	public IEnumerator GetAllLeaderboardScores(GameSettings.e_Difficulty difficulty, GameSettings.e_GameType gameType, int gameIndex)
	{
		m_highScoreList = new ScoreClass[m_maxHighScores];
		
		int getCount = 10;
		int currentIdx = 0;


		while(currentIdx < m_maxHighScores-1)
		{
			yield return StartCoroutine(GetLeaderboardScores(difficulty, gameType, gameIndex, currentIdx, getCount));
		
			// stop when another board (difficulty, game type or index) was chosen meanwhile
			if(m_difficulty != difficulty || m_gameType != gameType || m_gameIndex != gameIndex)
			{
				yield break;
			}

			for(int i = currentIdx; i < (currentIdx+getCount); i++)
			{
				if(m_highScoreList[i] == null)
				{
					yield break;
				}

				SetDataRowText(m_highScoreList[i]);	
			}
			currentIdx += getCount;
		}
		yield return 0;
	}

	/// <summary>
	/// Adds difficulty, leaderboard version, game type, game index, start and count as query
	/// parameters. On an HTTP error nothing is written. The reply must be a JSON array of arrays:
	/// element 0 is the name, 2 the score, 3 an optional device id, 4 an optional game id and 5 the
	/// time. Entries fill m_highScoreList from start upward, and a value that does not parse
	/// throws.
	/// </summary>
	public IEnumerator GetLeaderboardScores(GameSettings.e_Difficulty difficulty, GameSettings.e_GameType gameType, int gameIndex, int start, int count)
	{
		string url = "http://ralvalia.example/crashdivedata/gethighscores5.php?";
		url += "difficulty="+((int)difficulty);
		url += "&version=" + Database.leaderboardVersion;
		url += "&gametype="+ ((int)gameType);
		url += "&gameindex=" + gameIndex;
		url += "&start=" + start;
		url += "&count=" + count;
		
		// Post the URL to the site and create a download object to get the result.
		WWW hs_get = new WWW(url);
		yield return hs_get; // Wait until the download is done
		
		if (hs_get.error != null) 
		{
			// no score data?
			yield break;
		} 

		List<object> data = MiniJSON.Json.Deserialize(hs_get.text) as List<object>;

		int idx = start;
		if(data != null)
		{
			foreach(List<object> score in data)
			{	
				ScoreClass newScore = new ScoreClass();
				newScore.name = score[0].ToString();
				newScore.score = int.Parse(score[2].ToString());
				if(score[3] != null)
				{
					newScore.deviceID = score[3].ToString();
				}
				
				if(score[4] != null)
				{
					newScore.gameID = int.Parse(score[4].ToString());
				}
				
				newScore.time = float.Parse(score[5].ToString());
				
				
				newScore.index = idx;
				m_highScoreList[idx] = newScore;
				idx++;
			}
			
		}
	}

	/// <summary>
	/// Sets m_minHighScore to 0 first, so an HTTP error leaves 0. TryParse also writes 0 when the
	/// reply is not an integer, and that case is logged with the request.
	/// </summary>
	public IEnumerator GetMinLeaderboardScore(GameSettings.e_Difficulty difficulty, GameSettings.e_GameType gameType, int gameIndex)
	{
		m_minHighScore = 0;
		string url = Database.GetAddStatsURL();
		url += "&version=" + Database.leaderboardVersion;
		url += "&gametype="+ ((int)gameType);
		url += "&gameindex=" + gameIndex;
		url += "&mode=getminscore";
		url += "&difficulty="+((int)difficulty);
		// Post the URL to the site and create a download object to get the result.
		WWW hs_get = new WWW(url);
		yield return hs_get; // Wait until the download is done
		
		if (hs_get.error != null) 
		{
			// no score data?
			yield break;
		} 
		
		bool res = Int32.TryParse(hs_get.text, out Highscores.Instance.m_minHighScore);

		if(!res)
		{
			Debug.LogError("Failed to get min Leaderboard score: " + hs_get.text + 
			               "\nurl:" + url);
		}
	}
}
