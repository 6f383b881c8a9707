/*
 * Upload data types: a hash-check reply with an existence flag and seek string, an upload
 * directory id, and a queued order paired with its commitpath.
 */
namespace Client.model.upload
{
    public class CheckHashResponse
    {
        public bool exist { get; set; }
        public string seek { get; set; }
    }

    public class UploadPath
    {
        public string Did { get; set; }
    }

    /// <summary>
    /// 排队等待上传的订单
    /// </summary>
    public class UploadInfo
    {
        /// <summary>
        /// commitpath is dynamic. UploadCacheFileUtil reads the same shape as a JObject with
        /// renderfiles and externalfiles entries.
        /// </summary>
        public UploadInfo(OrderInfo orderInfo, dynamic commitpath)
        {
            OrderInfo = orderInfo;
            Commitpath = commitpath;
        }

        public OrderInfo OrderInfo { get; set; }
        public dynamic Commitpath { get; set; }
    }
}
