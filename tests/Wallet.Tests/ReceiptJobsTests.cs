/*
 * Exercises the member's receipt jobs end to end: photographing and uploading a receipt, listing
 * receipts with their review outcome, and submitting receipt QR codes. Each outcome is checked on
 * the printed screen and, where it matters, in the server's record of the member. OpenReceipts
 * logs in on a freshly seeded server and waits for the empty receipt list, so those tests start
 * with no receipts. The photo tests write their own small files to the temp folder and delete them
 * in finally blocks, whether or not the test passes.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Wallet.Views;
using Wallet.Views.Pages;
using Xunit;

namespace Wallet.Tests
{
    [Collection("Phone")]
    public class ReceiptJobsTests
    {
        readonly PhoneSession session;

        public ReceiptJobsTests(PhoneSession session) => this.session = session;

        void OpenReceipts()
        {
            Member.LogIn(session);
            Member.Open<ReceiptListPage>(session, "My Receipts");
            // Waits for the empty-list message rather than only the page, so the list has finished
            // loading before a test taps anything.
            Assert.True(session.Until(() => session.Find("No receipts yet") > 0, 10), session.Screen());
        }

        void ScanQr(string code)
        {
            // The code is typed into the camera item. The 1.5-second settle lets the submission
            // and the server's answer reach the screen before the caller asserts.
            session.Do("type " + session.Find("[camera]") + " " + code, 1500);
        }

        [Fact]
        public void PhotographedReceipt_IsUploadedListedAndItsImageShown()
        {
            var photo = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // The file's content is fixed here so that its length can later be compared with what
            // the image page reports.
            var bytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3, 4 };
            File.WriteAllBytes(photo, bytes);
            try
            {
                OpenReceipts();
                // Set before the tap that opens the camera, so that this file is the pending photo
                // when the capture happens.
                Plugin.Media.CrossMedia.PendingPhotoPath = photo;
                session.Do("tap " + session.Find("[button] Photograph a receipt"));
                // OK answers the prompt that comes before the capture; the upload page follows.
                session.Do("tap " + session.Find("[button] OK"));
                session.WaitFor<ReceiptUploadPage>();
                session.Do("tap " + session.Find("[button] Upload"), 1500);
                Assert.Contains("Your receipt has been submitted for review.", session.Screen());
                session.Do("tap " + session.Find("[button] OK"));

                session.WaitFor<ReceiptListPage>();
                // The new receipt row appears once the list reloads, and its status reads Pending.
                Assert.True(session.Until(() => session.Find("[row]") > 0, 10), session.Screen());
                Assert.Contains("Pending", session.Screen());

                // The image comes back from the server as the phone photographed it.
                session.Do("tap " + session.Find("[row]"), 1500);
                session.WaitFor<SingleImagePage>();
                // The byte count shown on the image page must equal the file's length (8 here), so
                // the same bytes came back from the server.
                Assert.True(session.Until(() => session.Screen().Contains("(" + bytes.Length + " bytes)"), 10), session.Screen());
            }
            finally
            {
                File.Delete(photo);
            }
        }

        [Fact]
        public void ReceiptPhoto_RefusedUploadLeavesARetake()
        {
            var blank = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            var photo = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // The empty file makes the first upload fail on the server. The second, non-empty file
            // is ready for the retake.
            File.WriteAllBytes(blank, new byte[0]);
            File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 5, 6 });
            try
            {
                OpenReceipts();
                Plugin.Media.CrossMedia.PendingPhotoPath = blank;
                session.Do("tap " + session.Find("[button] Photograph a receipt"));
                session.Do("tap " + session.Find("[button] OK"));
                var refused = session.WaitFor<ReceiptUploadPage>();
                session.Do("tap " + session.Find("[button] Upload"), 1500);
                // The server's refusal is shown and the photo stays for another try.
                Assert.Contains("The receipt image is empty", session.Screen());
                session.Do("tap " + session.Find("[button] OK"));
                // The same page instance is still current, so the refusal did not navigate away.
                Assert.Same(refused, FormsHost.Phone.CurrentPage);

                // A retake goes straight to the camera, without the capture prompt.
                Plugin.Media.CrossMedia.PendingPhotoPath = photo;
                session.Do("tap " + session.Find("[button] Retake"), 1000);
                // The retake opens a new upload page, told apart from the refused one by
                // reference.
                Assert.True(session.Until(() => FormsHost.Phone.CurrentPage is ReceiptUploadPage page && page != refused, 10), session.Screen());
                session.Do("tap " + session.Find("[button] Upload"), 1500);
                Assert.Contains("Your receipt has been submitted for review.", session.Screen());
                // Single confirms that only the retaken upload was stored; the refused one left
                // nothing on the server.
                Assert.Single(session.ServerState.ByEmail("alice@example.com").Receipts);
            }
            finally
            {
                File.Delete(blank);
                File.Delete(photo);
            }
        }

        [Fact]
        public void ReceiptList_ApprovedShowsItsAmount_RejectedTellsWhy()
        {
            // Replaces the first seeded member's receipts with an approved receipt that carries an
            // amount and a discarded receipt that carries a qualification status and a comment.
            // Json.NET accepts the single quotes and unquoted names used here.
            session.ServerUp(seed => seed["members"][0]["Receipts"] = JArray.Parse(@"[
                { ReceiptNo: 'R-3001', Amount: 45.5, ReceiptStatus: 'Approved', ReceiptCaptureDate: '2026-12-01T10:00:00' },
                { ReceiptNo: 'R-3002', ReceiptStatus: 'Discarded', ReceiptCaptureDate: '2026-12-02T10:00:00',
                  QualifiedStatus: 'Not qualified', Comment: 'The receipt cannot be read.' }]"));
            // newServer: false keeps the server just seeded above; otherwise LogIn would start a
            // default one in its place.
            Member.LogIn(session, newServer: false);
            Member.Open<ReceiptListPage>(session, "My Receipts");
            // The discarded receipt is shown behind a Rejected link, and waiting for that link
            // means the list has loaded.
            Assert.True(session.Until(() => session.Find("[link] Rejected") > 0, 10), session.Screen());
            Assert.Contains("MYR 45.5", session.Screen());

            session.Do("tap " + session.Find("[link] Rejected"));
            // The reason shown joins the qualification status and the comment with a blank line
            // between them.
            Assert.Contains("Not qualified\n\nThe receipt cannot be read.", session.Screen());
        }

        [Fact]
        public void ReceiptQrCode_IsSubmittedOnce()
        {
            OpenReceipts();
            session.Do("tap " + session.Find("[button] Scan a receipt QR code"));
            session.WaitFor<ReceiptScanQrPage>();
            // Each code here has four semicolon-separated parts. The second is the receipt number
            // and the third is a date and time, as the refusals in the next test show.
            ScanQr("S001;R-2001;12/12/2026 15:30:00;45.50");
            Assert.Contains("Your receipt has been submitted for review.", session.Screen());
            session.Do("tap " + session.Find("[button] OK"));
            session.WaitFor<ReceiptListPage>();
            Assert.True(session.Until(() => session.Find("[row]") > 0, 10), session.Screen());

            // The same receipt again: the server's refusal, and the scanner takes another code.
            session.Do("tap " + session.Find("[button] Scan a receipt QR code"));
            session.WaitFor<ReceiptScanQrPage>();
            ScanQr("S001;R-2001;12/12/2026 15:30:00;45.50");
            Assert.Contains("This receipt has already been submitted", session.Screen());
            // Dismisses every OK dialog the refusal leaves, however many there are, before
            // checking that the scanner is still the current page.
            while (session.Find("[button] OK") > 0)
                session.Do("tap " + session.Find("[button] OK"));
            Assert.IsType<ReceiptScanQrPage>(FormsHost.Phone.CurrentPage);
            // A different receipt number on the same scanner is accepted, so the refusal did not
            // end scanning.
            ScanQr("S001;R-2002;12/12/2026 16:00:00;12.00");
            Assert.Contains("Your receipt has been submitted for review.", session.Screen());
        }

        [Fact]
        public void ReceiptQrCode_ThatIsNoReceiptIsRefusedOnThePhone()
        {
            OpenReceipts();
            session.Do("tap " + session.Find("[button] Scan a receipt QR code"));
            session.WaitFor<ReceiptScanQrPage>();
            // Only three parts: not a receipt. Next, a date in another format and then an empty
            // receipt number each get their own message, and each message is dismissed with OK
            // before the next scan.
            ScanQr("S001;R-2001;45.50");
            Assert.Contains("This QR code is not a receipt.", session.Screen());
            session.Do("tap " + session.Find("[button] OK"));
            ScanQr("S001;R-2001;2026-12-12;45.50");
            Assert.Contains("The receipt date is not valid.", session.Screen());
            session.Do("tap " + session.Find("[button] OK"));
            ScanQr("S001;;12/12/2026 15:30:00;45.50");
            Assert.Contains("The receipt's Receipt number is missing.", session.Screen());
        }
    }
}
