/*
 * A paged request for announcements and its reply: a total plus one page of rows, each with a
 * title and content.
 */
using System.Collections.Generic;

namespace Client.model.announcement
{
    public class AnnouncementsRequestBody
    {
        public int page { get; set; }
        public int rows { get; set; }
    }

    public class AnnouncementsResponseBody
    {
        public int total { get; set; }
        public List<Announcement> rows { get; set; }
    }

    public class Announcement
    {
        public string title { get; set; }
        public string content { get; set; }
    }
}
