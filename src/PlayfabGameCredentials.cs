/*
 * Holds live and development PlayFab settings set in the Inspector and exposes, through the Use
 * properties, the set the current build should use.
 */
using UnityEngine;

public class PlayfabGameCredentials : MonoBehaviour
{
	public string TitleId;
    public int CloudScriptVersion = 0;
    public string GemsId;
    public string TokensId;
	public string DevTitleId;
    public int DevCloudScriptVersion = 0;
    public string DevGemsId;
    public string DevTokensId;
    public bool UseLive;

    /// <summary>
    /// Debug builds use the Dev values unless UseLive is ticked; release builds always use the live
    /// values.
    /// </summary>
    public string UseTitleId { get { return (Debug.isDebugBuild && !UseLive) ? DevTitleId : TitleId; } }
    public int UseCloudScriptVersion { get { return (Debug.isDebugBuild && !UseLive) ? DevCloudScriptVersion : CloudScriptVersion; } }
    public string UseGemsId { get { return (Debug.isDebugBuild && !UseLive) ? DevGemsId : GemsId; } }
    public string UseTokensId { get { return (Debug.isDebugBuild && !UseLive) ? DevTokensId : TokensId; } }
}
