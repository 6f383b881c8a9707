/*
 * A paged task query with its reply, one task entry, and a single-task detail request and reply,
 * each keyed by trans_id.
 */
using System.Collections.Generic;

namespace Client.model.queryTask
{
    public class QueryTaskRequestBody
    {
        public int page { get; set; }
        public int rows { get; set; }
    }

    public class QueryTaskResponseBody
    {
        /// <summary>
        /// MainForm.refreshOrders treats a total of -555 as a lost session and leaves its list
        /// unchanged.
        /// </summary>
        public int total { get; set; }
        public List<Mission> rows { get; set; }
    }

    public class Mission
    {
        /// <summary>
        /// MainForm uses this as the key of each list row and of the upload-progress map.
        /// </summary>
        public string trans_id { get; set; }
        public string status { get; set; }
    }

    public class QueryTaskDetailRequestBody
    {
        public string trans_id { get; set; }
    }

    public class QueryTaskDetailResponseBody
    {
        public string trans_id { get; set; }
        public string status { get; set; }
    }
}
