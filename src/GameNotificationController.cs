/*
 * Carries tutorial notification data and shows it through CelIndicatorController. ShowNotification
 * stores the completion action, sets IsShowing and picks the cell, strength or swipe display by
 * type. Each display subscribes to indicatorCompletedEvent, whose handler unsubscribes, runs the
 * stored action and clears IsShowing. A debug flag suppresses display entirely.
 */
using UnityEngine;

public class GameNotificationObject
{
	public GameNotificationController.NotificationType Type;
	public string Heading;
	public string Body;
	public GridCell Cel;
	public BoardPiece Piece;

	/// <summary>
	/// Heading and body arrive as keys and are localized once here; at most one of Cel and Piece is
	/// set, depending on the constructor.
	/// </summary>
	public GameNotificationObject( GameNotificationController.NotificationType type, string heading, string body )
	{
		Type = type;
		Heading = TextHelpers.LocalizedText( heading );
		Body = TextHelpers.LocalizedText( body );
		Cel = null;
		Piece = null;
	}

	public GameNotificationObject( GameNotificationController.NotificationType type, string heading, string body, GridCell cel )
	{
		Type = type;
		Heading = TextHelpers.LocalizedText( heading );
		Body = TextHelpers.LocalizedText( body );
		Cel = cel;
		Piece = null;
	}

	public GameNotificationObject( GameNotificationController.NotificationType type, string heading, string body, BoardPiece piece )
	{
		Type = type;
		Heading = TextHelpers.LocalizedText( heading );
		Body = TextHelpers.LocalizedText( body );
		Cel = null;
		Piece = piece;
	}
}

public class GameNotificationController : MonoBehaviour
{
	public enum NotificationType
	{
		Swiper,
		Strength,
		Cel
	}

	public static GameNotificationController Instance { get; private set; }
	private System.Action EndNotificationAction;

	public bool IsShowing { get; set; }

	// Use this for initialization
	void Awake () 
	{
		if ( Instance != null && Instance != this )
		{
			GameObject.Destroy( this.gameObject );
			return;
		}
		Instance = this;
	}

	public void ShowNotification( GameNotificationObject data, System.Action completeAction )
	{
		// With notifications disabled by the debug flag nothing is shown, but the completion
		// action still runs at once, so callers waiting on it can go on.
		if ( GameDebugController.Instance.NoGameNotifications == true )
		{
			if ( completeAction != null )
			{
				completeAction();
			}
			return;
		}
		EndNotificationAction = completeAction;
		IsShowing = true;
		switch( data.Type )
		{
		case NotificationType.Cel:
			ShowCelNotification( data );
			break;
		case NotificationType.Swiper:
			ShowSwiperNotification( data );
			break;
		case NotificationType.Strength:
			ShowStrengthNotification( data );
			break;
		}
	}

	public void ShowCelNotification( GameNotificationObject data )
	{
		if ( GameDebugController.Instance.NoGameNotifications == true )
		{
			return;
		}
		// A cell given directly wins; otherwise the piece's current cell is read at show time, so
		// a piece-only note needs a piece placed on the board.
		GridCell cell = data.Cel != null ? data.Cel : data.Piece.Cell;
		CelIndicatorController.Instance.ShowCelIndicatorArrow( cell.row, cell.column );
		CelIndicatorController.Instance.ShowTutorialScroll( cell.row, cell.column, data.Heading, data.Body );
		CelIndicatorController.Instance.indicatorCompletedEvent += Instance_indicatorCompletedEvent;
	}

	void Instance_indicatorCompletedEvent ()
	{
		// Unsubscribing first makes each show deliver one completion, even though every Show
		// method subscribes again.
		CelIndicatorController.Instance.indicatorCompletedEvent -= Instance_indicatorCompletedEvent;
		if ( EndNotificationAction != null )
		{
			EndNotificationAction();
		}
		IsShowing = false;
	}

	public void ShowStrengthNotification( GameNotificationObject data )
	{
		// Called directly with the debug flag set, these methods return without showing anything
		// or ever calling the completion.
		if ( GameDebugController.Instance.NoGameNotifications == true )
		{
			return;
		}
		CelIndicatorController.Instance.ShowStrengthTutorial( data.Heading, data.Body );
		CelIndicatorController.Instance.indicatorCompletedEvent += Instance_indicatorCompletedEvent;

	}

	public void ShowSwiperNotification( GameNotificationObject data )
	{
		if ( GameDebugController.Instance.NoGameNotifications == true )
		{
			return;
		}
		CelIndicatorController.Instance.ShowSwipeTutorial( data.Heading, data.Body );
		CelIndicatorController.Instance.indicatorCompletedEvent += Instance_indicatorCompletedEvent;
	}
}
