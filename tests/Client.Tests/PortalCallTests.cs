/*
 * Calls HttpSender's portal calls directly after a login, with no main window, and checks their
 * answers. The expected values come from the notices, account and messages that portal.json gives
 * the test portal, and from the orders the portal keeps in memory.
 */
using System.Linq;
using Client.model;
using Client.model.announcement;
using Client.model.cancelTask;
using Client.model.delMessage;
using Client.model.message;
using Client.model.queryTask;
using Client.util;
using Client.util.HTTP;
using Xunit;

namespace Client.Tests
{
    public class PortalCallTests : Harness
    {
        private static string NewOrder()
        {
            Login("demo", "demo123");
            return HttpSender.commitOrder("{\"commitpath\":{\"renderfiles\":\"\",\"externalfiles\":[]}}");
        }

        private static QueryTaskDetailResponseBody Detail(string order)
        {
            return HttpSender.queryTaskDetail(new QueryTaskDetailRequestBody { trans_id = order });
        }

        [Fact]
        public void Notices_come_paged()
        {
            Login("demo", "demo123");

            // With three notices, page 2 of 2 rows skips two and takes the one left.
            AnnouncementsResponseBody page = HttpSender.GetAnnouncements(new AnnouncementsRequestBody { page = 2, rows = 2 });

            Assert.Equal(3, page.total);
            Assert.Equal("充值优惠", page.rows.Single().title);
        }

        [Fact]
        public void The_account_holds_the_balance()
        {
            Login("demo", "demo123");

            Account account = HttpSender.GetAccount();

            Assert.Equal("demo", account.nickname);
            // The balance comes from portal.json. Being above zero, it also lets the portal accept
            // new orders.
            Assert.Equal(100, account.balance);
        }

        [Fact]
        public void A_deleted_message_is_gone_from_later_answers()
        {
            Login("demo", "demo123");
            QueryMessageResponseBody before = HttpSender.GetMessage(new QueryMessageRequestBody { page = 1, rows = 10 });

            // The portal's message list outlives each test, so the check compares totals before
            // and after rather than fixed counts. It needs at least one message for demo.
            DelMessageResponseBody deleted = HttpSender.DelMessage(new DelMessageRequestBody { id = before.rows[0].id });

            Assert.Equal("00", deleted.status);
            QueryMessageResponseBody after = HttpSender.GetMessage(new QueryMessageRequestBody { page = 1, rows = 10 });
            Assert.Equal(before.total - 1, after.total);
            Assert.DoesNotContain(after.rows, m => m.id == before.rows[0].id);
        }

        [Fact]
        public void A_cancelled_order_shows_so_in_the_list_and_the_detail()
        {
            string order = NewOrder();

            // The portal finds the order by this trans_id among the logged-in user's own orders.
            CancelTaskResponseBody cancelled = HttpSender.cancelTask(new CancelTaskRequestBody { trans_id = order });

            Assert.Equal("00", cancelled.status);
            Assert.Equal("已取消", Detail(order).status);
            Assert.Equal("已取消", HttpSender.queryTask(new QueryTaskRequestBody { page = 1, rows = 50 }).rows.Single(m => m.trans_id == order).status);
        }

        [Fact]
        public void The_upload_over_receipt_marks_the_upload_complete()
        {
            string order = NewOrder();

            HttpSender.ensureTransFilesComplete(new EnsureRequest { trans_id = order });

            // The upload-over call runs the portal's Complete, which sets the status to "渲染完成".
            Assert.True(Eventually(() => Detail(order).status == "渲染完成"));
        }

        [Fact]
        public void An_expired_session_is_handed_to_the_session_problem()
        {
            // Start is used rather than Login, so Common.mainForm exists for the check below.
            Start();
            Stub("endSessions");

            // After the 401, GetAccount returns null, and the session problem hides the main
            // window and shows the login window.
            Assert.Null(HttpSender.GetAccount());

            Assert.False(Status.isLogin);
            Assert.True(Ui(() => Common.loginForm.Visible && !Common.mainForm.Visible));
        }
    }
}
