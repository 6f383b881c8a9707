/*
 * Plain data holders: an order being uploaded with its byte counts, a downloadable render result,
 * and a request naming one order by trans_id.
 */
namespace Client.model
{
    /// <summary>
    /// 上传中的订单
    /// </summary>
    public class OrderInfo
    {
        public string OrderNumber { get; set; }
        public long TotalSize { get; set; }
        public long CompletedSize { get; set; }
        public string Did { get; set; }
    }

    /// <summary>
    /// 可下载的渲染结果
    /// </summary>
    public class DownloadFile
    {
        public string trans_id { get; set; }
        public string url { get; set; }
        public string name { get; set; }
    }

    public class EnsureRequest
    {
        public string trans_id { get; set; }
    }
}
