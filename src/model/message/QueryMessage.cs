/*
 * A paged request for messages and its reply: a total plus one page of rows. Each row carries the
 * int id that DelMessageRequestBody expects.
 */
using System.Collections.Generic;

namespace Client.model.message
{
    public class QueryMessageRequestBody
    {
        public int page { get; set; }
        public int rows { get; set; }
    }

    public class QueryMessageResponseBody
    {
        public int total { get; set; }
        public List<Message> rows { get; set; }
    }

    public class Message
    {
        public int id { get; set; }
        public string title { get; set; }
        public string content { get; set; }
    }
}
