/*
 * Holds an issue type and up to four nested subtype ids.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor;

public class IssueTypeTree
{
    public int IssueTypeId { get; }
    public int? SubType1Id { get; }
    public int? SubType2Id { get; }
    public int? SubType3Id { get; }
    public int? SubType4Id { get; }

    public IssueTypeTree(int issueTypeId, int? subType1Id, int? subType2Id, int? subType3Id, int? subType4Id)
    {
        IssueTypeId = issueTypeId;
        SubType1Id = subType1Id;
        SubType2Id = subType2Id;
        SubType3Id = subType3Id;
        SubType4Id = subType4Id;
    }

    /// <summary>
    /// Level says how many subtype levels are valid, and deeper ones become 0 rather than null. For
    /// level 2, SubType1Id and SubType2Id keep their arguments while SubType3Id and SubType4Id are
    /// 0.
    /// </summary>
    public IssueTypeTree(int level, int issueTypeID, int issueSubTypeID, int issueSubType2ID, int issueSubType3ID, int issueSubType4ID)
    {
        IssueTypeId = issueTypeID;
        SubType1Id = (level > 0) ? issueSubTypeID : 0;
        SubType2Id = (level > 1) ? issueSubType2ID : 0;
        SubType3Id = (level > 2) ? issueSubType3ID : 0;
        SubType4Id = (level > 3) ? issueSubType4ID : 0;
    }
}
