using UnityEngine;

namespace DataModel {
    /// <summary>
    /// Names of virtual currencies in Game Laguage
    /// </summary>
	public class CurrencyId
	{
	}
}
