using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Store ScoreShip data. Call ScoreCard.AddShip || Instance.m_shipsSunk.Add()
// Call ShowScoreSheet. Add ScoreSheet to your game GUI.
public class ScoreCard : MonoBehaviour {
    /// <summary>
    /// Created fresh in Start, so ships added before Start runs hit a null list.
    /// </summary>
    public List<ScoreShip> m_shipsSunk;
    private GameObject m_scoreSheetObj;
    private Transform m_content;
    private tk2dUIScrollableArea m_scrollArea;
    private tk2dTextMesh m_col1HeaderText;
    public GameObject m_dataRowObj;
    
    private bool m_closeClicked;

    private static ScoreCard instance;
    public static ScoreCard Instance {
        get {
            if ( instance == null ) {
                GameObject go = GameObject.Find( "ScoreCard" );
                if ( go ) {
                    instance = go.GetComponent<ScoreCard>();
                }
            }
            return instance;
        }
    }

    // Add a ship to the score card
    public static void AddShip( string name, string type, int displacement, ShipInfo.RoleType role ) {
		ScoreShip ss = new ScoreShip();
		ss.name = name;
		ss.type = type;
		ss.displacement = displacement;
        ss.role = role;
		// Ships are added in order and duplicates are kept; each call adds one row.
		Instance.m_shipsSunk.Add( ss );
	}

    // Add a ship, using shipinfo
    public static void AddShip( ShipInfo shipInfo ) {
        AddShip( shipInfo.Name, shipInfo.Type, shipInfo.Displacement, shipInfo.Role );
    }

    public static void AddShip( ScoreShip scoreShip ) {
        AddShip( scoreShip.name, scoreShip.type, scoreShip.displacement, scoreShip.role );
    }

    public static ScoreShip ShipInfoToScoreShip( ShipInfo shipInfo ) {
        ScoreShip ss = new ScoreShip() { name = shipInfo.Name, type = shipInfo.Type, displacement = shipInfo.Displacement, role = shipInfo.Role };
        return ss;
    }

    /// <summary>
    /// The score is the sum of tonnage of every sunk ship; an empty list gives 0.
    /// </summary>
    public static int GetTotalScore() { 
        int totalScore = 0;
        foreach ( ScoreShip ss in Instance.m_shipsSunk ) {
            totalScore += ss.displacement;
        }
        return totalScore;
    }

    // to fix a memory leak
    public void OnApplicationQuit() {
        instance = null;
    }

	void Start() {
        m_shipsSunk = new List<ScoreShip>();

        m_scoreSheetObj = transform.FindChild( "ScoreSheet" ).gameObject;
        m_content = transform.FindChild("ScoreSheet/ScrollableArea/Content");
        m_scrollArea = transform.FindChild( "ScoreSheet/ScrollableArea" ).GetComponent<tk2dUIScrollableArea>();
        m_col1HeaderText = transform.FindChild("ScoreSheet/ColumnHeaders/Name").GetComponent<tk2dTextMesh>();
	}

    // If you don't sink any ships, the player will be sad and you might break down the code a bit.
    // Call this to add the current convoy repeatedly until there are at least 30 ships.
	private void Test() {
		// Loops forever if the convoy is empty, since nothing is ever added.
		while ( m_shipsSunk.Count < 30 ) {
			foreach ( ShipInfo shipInfo in Convoy.Instance.m_convoyShips ) {
				Debug.Log( "Adding " + shipInfo.Name );
				ScoreCard.AddShip( shipInfo );
			}
		}
	}

    // Set the data for a particular button
    public static void SetDataText( Transform dataRow, string field, string value ) {
        // A null row is ignored, but a row lacking the named child will throw.
        if ( dataRow == null ) { return; }
        Transform textTransform = dataRow.FindChild( field );
        tk2dTextMesh t2m = textTransform.GetComponent<tk2dTextMesh>();
        t2m.text = value;
    }

    // Show the score card
    private void PopulateList( string title ) {
        m_scoreSheetObj.SetActive( true );

        // Clear The Content
        if ( m_content.transform.childCount > 0 ) {
            // Destroy takes effect at the end of the frame, so old rows remain as children until
            // then.
            foreach ( Transform child in m_content.transform ) {
                Destroy( child.gameObject );
            }
        }

        // Create a row for each ScoreShip
        Vector3 pos = new Vector3( 0f, 0f, 0f );
		foreach ( ScoreShip shipSunk in m_shipsSunk ) {

            // Each row sits 30 units below the one before, starting at the top of the content.
            Transform dataRow = ( (GameObject) Instantiate( m_dataRowObj ) ).transform;

            dataRow.parent = m_content;
            dataRow.transform.localPosition = pos;

            // Set all the data field texts
            SetDataText( dataRow, "Name", shipSunk.name );
            SetDataText( dataRow, "Class", shipSunk.type );
            // N0 adds thousands separators with no decimals, so 12500 shows as 12,500.
            SetDataText( dataRow, "Displacement", shipSunk.displacement.ToString( "N0" ) );
            
            pos.y -= 30f;
		}

        // Recompute Size of the listed buttons, so we can scroll them properly
        if ( m_shipsSunk.Count > 0 ) {
            // Content length is remeasured only when there are rows.
            m_scrollArea.ContentLength = m_scrollArea.MeasureContentLength();
        }

        // Set top bar title
        Transform topBarTransform = transform.FindChild( "ScoreSheet/TopBar" );
        SetDataText( topBarTransform, "Title", title );

        // Update the totals data
        Transform totalsTransform = transform.FindChild( "ScoreSheet/Totals" );
        SetDataText( totalsTransform, "ShipCount", m_shipsSunk.Count.ToString() + " Ships" );
        SetDataText( totalsTransform, "Displacement", GetTotalScore().ToString( "N0" ) + " tons" );
    }

    public IEnumerator ShowScoreSheet( string title ) {
        yield return StartCoroutine( ShowScoreSheet( title, "Name" ) );
    }

    /// <summary>
    /// Shows the sheet and waits frame by frame until CloseScoreSheet sets the close flag.
    /// </summary>
    public IEnumerator ShowScoreSheet( string title, string Col1Header ) {
        m_closeClicked = false;

        m_col1HeaderText.text = Col1Header;

        PopulateList( title );
        while ( m_closeClicked == false ) {
            yield return 0;
        }
        // Closing again here hides the sheet when the loop ends.
        CloseScoreSheet();
    }

    public void CloseScoreSheet() {
        m_closeClicked = true;
        m_scoreSheetObj.SetActive( false );
    }

    // A helper class to store info about a particular ship
    public class ScoreShip {
		public string name;
		public string type;
		public ShipInfo.RoleType role;
		public int displacement;
	}
}
