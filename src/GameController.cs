/*
 * Scene-persistent singleton holding the play type and the name of a menu to open; GetMenuToRun
 * hands out that name and clears MenuIsReady, which Start and SetMenuToRun set again.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
  public string MenuNameToOpen;

  public GameController.GamePlayType GameType;
  /// <summary>
  /// True only for GamePlayType.Offline; Debug counts as not offline.
  /// </summary>
  public bool IsOfflineGame { get { return GameType == GameController.GamePlayType.Offline; } }
 
  public static GameController Instance { get; private set; }
  public bool MenuIsReady { get; set; }

  public enum GamePlayType
  {
    Normal,
    Offline,
    Debug
  }

  // Use this for initialization
  void Awake()
  {
    if (Instance != null && Instance != this)
    {
      Destroy(gameObject);
      return;
    }
    Instance = this;
    DontDestroyOnLoad(gameObject);
  }

  // Use this for initialization
  void Start()
  {
    MenuIsReady = true;
  }

  public string GetMenuToRun()
  {
    MenuIsReady = false;
    return MenuNameToOpen;
  }

  public void SetMenuToRun()
  {
    MenuIsReady = true;
  }
}
