/// <summary>
/// A game data store, built by GameAccountDataContainer, which calls Awake on every store and then
/// Start on every store.
/// </summary>
public interface IGameData
{
  void Awake();
  void Start();
}
