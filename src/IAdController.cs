/// <summary>
/// One ad network, chosen by AdvertisingController as the active or the fallback network.
/// </summary>
public interface IAdController
{
  string NetworkName { get; }
  void Initialise();
  bool RewardedVideoIsReady();
  void ShowRewardedVideo(System.Action<AdvertisingController.AdResult> resultAction);
}
