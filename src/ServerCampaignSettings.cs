/*
 * Holds one campaign popup delivered by the server: its source, numeric id, text, icon, two
 * buttons with their action strings, an optional store badge number and a per-session enabled
 * flag.
 */
using UnityEngine;

public class ServerCampaignSettings
{
    public IAPSource source;

    public int id;

    public int storeBadge;
    public string title = string.Empty;
    public string content = string.Empty;
    public string icon = string.Empty;
    public string btn1 = string.Empty;
    public string btn2 = string.Empty;
    public string btn1Action = string.Empty;
    public string btn2Action = string.Empty;
    public bool sessionEnabled = true;

    public override string ToString()
    {
        // Newlines in content are written as a literal backslash-n so the whole record logs on one
        // line.
        return string.Format("source={0} id={1} title={2} content={3} icon={4} btn1={5} btn2={6} btn1Action={7} btn2Action={8} storeBadge={9} enabled={10}", source, id, title, content.Replace("\n", "\\n"), icon, btn1, btn2, btn1Action, btn2Action, storeBadge, sessionEnabled);
    }
}
