/*
 * The reply to committing a task: its status and the order's Trans_id, in Pascal-case property
 * names.
 */
namespace Client.model.commitTask
{
    public class CommitTaskResponse
    {
        public string Status { get; set; }
        public string Trans_id { get; set; }
    }
}
