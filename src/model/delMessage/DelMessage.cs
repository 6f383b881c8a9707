/*
 * A request deleting one message by its integer id, and the reply's status string.
 */
namespace Client.model.delMessage
{
    public class DelMessageRequestBody
    {
        public int id { get; set; }
    }

    public class DelMessageResponseBody
    {
        public string status { get; set; }
    }
}
