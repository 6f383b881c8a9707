/*
 * A request naming one order by trans_id, and the reply's status string.
 */
namespace Client.model.cancelTask
{
    public class CancelTaskRequestBody
    {
        public string trans_id { get; set; }
    }

    public class CancelTaskResponseBody
    {
        public string status { get; set; }
    }
}
