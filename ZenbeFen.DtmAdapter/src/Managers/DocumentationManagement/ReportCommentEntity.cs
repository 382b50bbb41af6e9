/*
 * Parses a colon-separated report comment into a type, a name and an optional variable type.
 */
namespace ZenbeFen.DtmAdapter.Managers.DocumentationManagement
{
    public class ReportCommentEntity
    {
        public ReportCommentEntity(string reportComment)
        {
            var comments = reportComment.Split(':');
            Type = comments[0];
            // Input without a colon throws here; any segments after the third are ignored.
            Name = comments[1];
            // With only two segments, such as "a:b", VariableType stays null.
            if (comments.Length > 2)
            {
                VariableType = comments[2];
            }
        }
        
        public string Name { get; }
        public string Type { get; }
        public string VariableType { get; }
    }
}
