/*
 * Turns presses on the board's 2D collider into either a swipe direction or a long press on one
 * grid cell, each sent through its own event. OnMouseDown records the start point, cell and time.
 * OnMouseDrag raises playerSwipedEvent at most once per press, when movement passes SwipeThreshold
 * on either axis. OnMouseUp raises cellTouchedEvent only if no swipe happened, the release is over
 * the same cell and the press lasted at least PieceTouchTime seconds.
 */
using UnityEngine;

public class BoardSwiper : MonoBehaviour
{
	public static BoardSwiper Instance
	{
		get;
		private set;
	}

	public float PieceTouchTime = 1.0f;
    public float SwipeThreshold;
	
	private BoxCollider2D BoxCollider;
	Vector3 touchPos;
	/// <summary>
	/// Set after a swipe fires so further dragging in the same press sends nothing; cleared on the
	/// next press or release.
	/// </summary>
	bool waitRelease;

	int touchCell;
	float touchDownTime;
	bool playerSwiped;

	public delegate void PlayerSwipedDelegate(GameDefines.Direction direction);
	public event PlayerSwipedDelegate playerSwipedEvent;

	public delegate void GridCellTouchedDelegate(int cellIndex);
	public event GridCellTouchedDelegate cellTouchedEvent;

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		BoxCollider = GetComponent<BoxCollider2D>();
	}

	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{

	}

	void OnMouseDown()
	{
		waitRelease = false;
		touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		touchCell = GetGridCellAtTouch();
		touchDownTime = Time.time;
		playerSwiped = false;
	}

	void OnMouseUp()
	{
		waitRelease = false;

		if (playerSwiped)
			return;

		int cell = GetGridCellAtTouch();
		if (cell != touchCell)
			return;

		if (Time.time - touchDownTime < PieceTouchTime)
			return;

		if (cellTouchedEvent != null)
		{
			cellTouchedEvent(cell);
		}
	}

	void OnMouseDrag()
	{
		if (waitRelease)
			return;

		Vector3 curPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector2 distance;
		distance.x = curPos.x - touchPos.x;
		distance.y = curPos.y - touchPos.y;

		if (Mathf.Abs(distance.x) < SwipeThreshold && Mathf.Abs(distance.y) < SwipeThreshold)
			return;

		GameDefines.Direction direction = GameDefines.Direction.Down;
		// The larger axis decides the direction and a tie goes to the vertical axis: a move of dx
		// 0.3, dy -0.5 gives Down.
		if (Mathf.Abs(distance.x) > Mathf.Abs(distance.y))
		{
			if (curPos.x < touchPos.x)
				direction = GameDefines.Direction.Left;
			else
				direction = GameDefines.Direction.Right;
		}
		else
		{
			if (curPos.y < touchPos.y)
				direction = GameDefines.Direction.Down;
			else
				direction = GameDefines.Direction.Up;
		}

		waitRelease = true;
		if (playerSwipedEvent != null)
		{
			playerSwipedEvent (direction);
		}

		playerSwiped = true;
	}

	int GetGridCellAtTouch()
	{
		Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		// Points outside the collider give -1, which never equals a real cell, so a release off
		// the board raises no touch.
		if (BoxCollider.OverlapPoint(mousePos) == false)
			return -1;

		Vector2 distance;
		distance.x = mousePos.x - BoxCollider.bounds.min.x;
		distance.y = mousePos.y - BoxCollider.bounds.min.y;
		// Offsets from the collider's lower-left corner are divided by cell size and truncated to
		// column and row indices.
		int x = (int)(distance.x / BoardConfig.Instance.CellWidth);
		int y = (int)(distance.y / BoardConfig.Instance.CellHeight);

		// Flips the row so grid row 0 is the top strip: with CellsHigh 6, the bottom strip y 0
		// becomes row 5.
		y = BoardConfig.Instance.CellsHigh - (y + 1);

		return BoardConfig.Instance.GetGridIndex(x, y);
	}
}
