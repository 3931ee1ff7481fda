/// <summary>
/// Gives display names for the game worlds.
/// </summary>
public class KingdomData : IGameData
{
    public static KingdomData Instance {get; private set;}
    
    public void Awake()
    {
        // did we already create a static instance of this class?
        if (Instance != null && Instance != this)
        {
        }

        // remember this as our one and only static instance of ourselves
        Instance = this;
    }
    
    public void Start()
    {
    }

    public string GetName(GameDefines.GameWorlds Kingdom)
    {
        switch (Kingdom)
        {
            case GameDefines.GameWorlds.Grasslands:
                return ("Verdant Plains");

            case GameDefines.GameWorlds.Desert:
                return ("Ochre Sands");

            case GameDefines.GameWorlds.HauntedWoods:
                return ("Spooky Woods");

            case GameDefines.GameWorlds.SnowAndIce:
                return ("Argent Peaks");
                
            case GameDefines.GameWorlds.Lavaworld:
                return("Lava Springs");
            
            default:
                break;
        }
        // Any world without a case gets an empty name.
        return string.Empty;
    }
}
