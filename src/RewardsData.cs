using UnityEngine;
using System;
using PlayFab;
using PlayFab.Json;

/// Returned object from serer after giving a user rewards - will contain the amount of rewards given and the amount of rewards multiplied
/// by what the server decided 
[Serializable]
public class VirtualCurrencyRewardResult {
	public string VirtualCurrency;
	public int BalanceChange;
	public int Balance;
	public int BoostMultiplier;
}
/// Object after gems or keys was rewarded.
/// to be used by the sequence display
public class CurrencyRewardData {
	public int Count;
	public int Multiplier;
}

public class DrariNorRewardsData {
	public int GemRewards;
	public int TokenRewards;
	public int Multiplier;
	public int NewLevel;
	public string[] QuestsCompleted;
}

/// At the end of a user game, Rewards are granted to the user.
/// These rewards can received after the quest was completed or the user quit the game.
/// They will always be granted on the server side, the latest time the users data is checked or retrieved is the end menu. 
/// This gives us time to determin any rewards that might have been picked up along the way, in the case of the end menu, and rewards from quests.
public class RewardsData : IGameData {
	
	/// These following value equal keys for the account server custom data
	private static string kGemRewardsKey 		= "GemRewards";
	private static string kTokenRewardsKey 		= "TokenRewards";
	private static string kNewLevelKey			= "NewLevel";

	/// Gem rewards have been given directly from a login claim and no flow through of animation is needed
	[HideInInspector]
	public CurrencyRewardData DailyGemRewards;

	/// After ad reporting
	[HideInInspector]
	public CurrencyRewardData GemRewards ;

	[HideInInspector]
	public CurrencyRewardData TokenRewards;

	[HideInInspector]
	public CurrencyRewardData GemSubscriptionRewards;
	[HideInInspector]
	public CurrencyRewardData KeySubscriptionRewards;

	[HideInInspector]
	public int NewLevel;

	/// All the rewards after as given act a game has been completed. These will equal as summary of all the rewards that had to be
	/// com into play in the quests. ( a booster active might make 10 rewards into 15 ):
	/// After the game has completed, the quest rewards shall be stored for this game session
	[HideInInspector]
	public DrariNorRewardsData GameRewardsData;
	
	/// Set up instance and add to the gamedata
	public static RewardsData Instance { get; private set; }
	
	/// <summary>
	/// Unlike the other IGameData classes, the latest instance always takes over Instance.
	/// </summary>
	public void Awake() {
		
		/// Setup instance. This is not a game data object that is cached and destroyed in the game data cache, so there is no need to destroy it, only update it.
		if (Instance != null && Instance != this) {
		}

		Instance = this;
	}

	public void Start() {
	}

	/// <summary>
	/// Until AddGameRewardsFromServer runs again, the gem and key setters below throw on the null
	/// GameRewardsData.
	/// </summary>
	public void ClearRewards() {

		/// Clear the reward data to wait for server reward data
		this.GameRewardsData = null;
	}

	public void AddGameRewardsFromServer(string jsonRewards) {
		
		/// Rewards from quest updates, no multiplier applied yet since we might not want to animate the gems collections directly.
		/// We have already been notified of gems, they should have aready been gained and animated
		this.GameRewardsData = JsonWrapper.DeserializeObject<DrariNorRewardsData>( jsonRewards );

		/// This changes the data reward values so the ui reward only shows the extra gems from the game rewards, and animates the rest, before the
		/// rewards booths have been opened.
		this.GameRewardsData.GemRewards = 0;
		this.GameRewardsData.TokenRewards = 0;
		this.GameRewardsData.Multiplier = 1;
	}

	public void AddGameGemRewardsFromServer(string jsonRewards) {

		/// Assume that the gem rewards are final
		var data = JsonWrapper.DeserializeObject<VirtualCurrencyRewardResult>( jsonRewards );

		this.GameRewardsData.GemRewards = data.BalanceChange;
		// The later of the gem and key calls sets the shared Multiplier, so the two values can
		// overwrite each other.
		this.GameRewardsData.Multiplier = data.BoostMultiplier;
	}

	public void AddGameKeyRewardsFromServer(string jsonRewards) {
		
		/// Assume that the key rewards are final
		var data = JsonWrapper.DeserializeObject<VirtualCurrencyRewardResult>( jsonRewards );
		
		this.GameRewardsData.TokenRewards = data.BalanceChange;
		this.GameRewardsData.Multiplier = data.BoostMultiplier;
	}
	
	/// Daily login gems, given directly without the reward animation
	public void AddDailyGemRewardsFromServer (string jsonRewards) {
		
		var data = JsonWrapper.DeserializeObject<VirtualCurrencyRewardResult>( jsonRewards );

		this.DailyGemRewards = new CurrencyRewardData() { Count = data.BalanceChange, Multiplier = data.BoostMultiplier };

		GemData.Instance.SetDailyLoginReward(data.BalanceChange, data.Balance);
	}

	public void AddGemSubscriptionRewards (string jsonRewards) {
		
		var data = JsonWrapper.DeserializeObject<VirtualCurrencyRewardResult>( jsonRewards );
		
		this.GemSubscriptionRewards = new CurrencyRewardData() { Count = data.BalanceChange, Multiplier = data.BoostMultiplier };

		GemData.Instance.SetSubscriptionReward(data.BalanceChange, data.Balance);
	}

	public void AddKeySubscriptionRewards (string jsonRewards) {
		
		var data = JsonWrapper.DeserializeObject<VirtualCurrencyRewardResult>( jsonRewards );
		
		this.KeySubscriptionRewards = new CurrencyRewardData() { Count = data.BalanceChange, Multiplier = data.BoostMultiplier };
	}
	
	public void AddGemRewardsFromServer (string jsonRewards) {

		/// This returns the amount of gem rewards that the user was given by the server
		/// ad watching are given at specific points, but they need to be computed on the server - these rewards can be multiplied etc and the final 
		/// reward count returned used as a reward amount
		var data = JsonWrapper.DeserializeObject<VirtualCurrencyRewardResult>( jsonRewards );

		// A zero change shows no reward and leaves the previous GemRewards in place.
		if ( data.BalanceChange == 0 ) {
			return;
		}

		this.GemRewards = new CurrencyRewardData() { Count = data.BalanceChange, Multiplier = data.BoostMultiplier };

		var gemsReward = new GemsReward();
		gemsReward.GemData = null;
		gemsReward.Count = this.GemRewards.Count;
		gemsReward.Multiplier = this.GemRewards.Multiplier;

		RewardsController.Instance.AddGemsReward (gemsReward);
	}

	public void AddKeyRewardsFromServer (string jsonRewards) {
	
		/// This returns the amount of loot / keys ( user tokens based on item id for current user ) that the user was given by the server
		var data =  JsonWrapper.DeserializeObject<VirtualCurrencyRewardResult>( jsonRewards );
		
		// A zero change shows no reward and leaves the previous TokenRewards in place.
		if ( data.BalanceChange == 0 ) {
			return;
		}
		
		this.TokenRewards = new CurrencyRewardData() { Count = data.BalanceChange, Multiplier = data.BoostMultiplier };
		
		var keysReward = new KeysReward();
		keysReward.KeyData = null;
		keysReward.Count = this.TokenRewards.Count;
		keysReward.Multiplier = this.TokenRewards.Multiplier;
		
		RewardsController.Instance.AddKeysReward (keysReward);
	}
	
	private void SetLevelUpValue (int level) {

		/// Special type of reward
		NewLevel = level;
		
		// NewLevel is stored first, so level 0 clears it and adds no reward.
		if ( level == 0 ) {
			return;
		}

		/// Create a reward
		var title = "Level Up";
		var details = "You have increased your level to " + level;

		RewardsController.Instance.AddReward(title, details, null, null);
	}

	private void SetQuestCompleteReward (string questId) {
		
		/// Create a reward
		var title = "Quest Completed";
		var details = "You completed quest: " + questId;
		
		RewardsController.Instance.AddReward(title, details, null, null);
	}
}
