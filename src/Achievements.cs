using System;
using System.Collections.Generic;

/// <summary>
/// The player's achievements, made from AchievementData's title entries and the player's saved
/// progress. Game events add to them; at game end changed ones are saved through AchievementData and
/// newly completed ones are reported to the social platform.
/// </summary>
public class Achievements : IGameData
{
  /// <summary>
  /// The title data Type of an achievement is the name of one of these.
  /// </summary>
  public enum AchievementType
  {
    MonsterSlay,
    DragonSlay,
    VillageBuilt,
    HeroesOwned,
    QuestsCompleted,
    HeroQuest
  }

  public static Achievements Instance { get; private set; }

  public List<PlayerAchievement> PlayerAchievements = new List<PlayerAchievement>();

  public void Awake()
  {
    if (Instance == null)
      Instance = this;
    else if (Instance != this)
      return;
  }

  public void Start()
  {
    AchievementData.achievementDataChanged += AchievementData_achievementDataChanged;
  }

  /// <summary>
  /// Only title entries new to the list are added, so progress made this session is kept. Entries of
  /// an unknown Type are left out.
  /// </summary>
  private void AchievementData_achievementDataChanged()
  {
    foreach (TitleAchievementData titleEntry in AchievementData.Instance.TitleAchievementData)
    {
      AchievementType type;
      if (PlayerAchievements.Exists(e => e.Id == titleEntry.Id) || !Enum.TryParse(titleEntry.Type, out type))
        continue;

      UserAchievementData userEntry = AchievementData.Instance.GetUserAchievementDataById(titleEntry.Id);
      PlayerAchievement achievement = new PlayerAchievement();
      achievement.Id = titleEntry.Id;
      achievement.Type = type;
      achievement.Target = titleEntry.Amount;
      achievement.ExtraData = titleEntry.ExtraData;
      achievement.Amount = userEntry.Amount;
      achievement.Completed = userEntry.Completed;
      PlayerAchievements.Add(achievement);
    }
  }

  /// <summary>
  /// Sets each open achievement of the type (and, when extraData is given, with that ExtraData) to
  /// newAmount of its amount; it is completed once the amount reaches its Target.
  /// </summary>
  private void UpdateProgress(AchievementType type, string extraData, Func<int, int> newAmount)
  {
    foreach (PlayerAchievement achievement in PlayerAchievements)
    {
      if (achievement.Type != type || achievement.Completed || (extraData != null && achievement.ExtraData != extraData))
        continue;

      int amount = newAmount(achievement.Amount);
      if (amount == achievement.Amount)
        continue;

      achievement.Amount = amount;
      achievement.Completed = amount >= achievement.Target;
      achievement.DataChanged = true;
    }
  }

  /// <summary>
  /// Every village counts once, whatever its level.
  /// </summary>
  public void VillageBuilt(int level)
  {
    UpdateProgress(AchievementType.VillageBuilt, null, a => a + 1);
  }

  public void MonsterSlayed(MonsterPieceScript.BaseType monsterType)
  {
    UpdateProgress(AchievementType.MonsterSlay, null, a => a + 1);
    if (monsterType == MonsterPieceScript.BaseType.Dragon)
      UpdateProgress(AchievementType.DragonSlay, null, a => a + 1);
  }

  /// <summary>
  /// Takes the count of unlocked heroes, so a repeated hero data change adds nothing.
  /// </summary>
  public void HeroPurchased()
  {
    UpdateProgress(AchievementType.HeroesOwned, null, a => HeroData.Instance.HeroesUnlocked.Count);
  }

  /// <summary>
  /// Counts towards every quest count, and towards the hero quest whose ExtraData names the hero.
  /// </summary>
  public void QuestCompleted(string heroName)
  {
    UpdateProgress(AchievementType.QuestsCompleted, null, a => a + 1);
    UpdateProgress(AchievementType.HeroQuest, heroName, a => a + 1);
  }

  /// <summary>
  /// Saves each changed achievement through AchievementData. A newly completed one also goes to the
  /// social platform, but only while the player is logged in there, as with LeaderStatistics.
  /// </summary>
  public void ReportValuesChanged()
  {
    foreach (PlayerAchievement achievement in PlayerAchievements)
    {
      if (!achievement.DataChanged)
        continue;

      achievement.DataChanged = false;
      AchievementData.Instance.ReportUpdatedAchievement(achievement.Id, achievement.Amount, achievement.Completed);

      if (achievement.Completed && SocialManager.Instance.LoginState == SocialController.eLoginState.LoggedIn)
        SocialManager.Instance.ReportAchievement(achievement, null);
    }
  }
}
