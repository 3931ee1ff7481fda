// Stand-in for the I2 Localization plug-in (I2.Loc): the game's files import the namespace only; its
// texts are localised by the game's own LanguageTextController.
namespace I2.Loc
{
  public static class LocalizationManager
  {
  }
}
