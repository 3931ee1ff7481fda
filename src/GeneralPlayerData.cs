/// <summary>
/// Holds two public boolean fields about app rating, with no behaviour.
/// </summary>
public class GeneralPlayerData {

	public bool AppRated;
	public bool AppRateYes;
}
