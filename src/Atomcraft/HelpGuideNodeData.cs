/*
 * Plain record pairing a guide id with a title key and unlock check.
 */
namespace Atomcraft;

public class HelpGuideNodeData
{
    public HelpGuideNodeId Id;
    public string TitleKey;
    public CanUnlockDelegate CanUnlock;
}
