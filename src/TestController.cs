/*
 * Serves patient test records through a PatientManager that the constructor builds on each
 * request, bound to the signed-in user's primarysid claim when authenticated. Create stores a
 * patient, List filters and pages every patient by result date, and Report and PrintReport look a
 * patient up by key and render it as an A4 PDF carrying a PNG QR code of a Test/Report URL. The
 * Delete actions require the Admin role.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Rennovik.Manager;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using QRCoder;
using System.IO;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using Obrabex.Manager;
using Specialist_medical.Models;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Authorization;
using Rennovik.Models;
using Rennovik.ViewModel;

namespace Rennovik.Controllers
{
    public class TestController : Controller
    {
        public PatientManager PatientManager { get; private set; }
        public TestController(IHttpContextAccessor httpContextAccessor, IOptions<MyConfig> Config)
        {
            if (httpContextAccessor.HttpContext.User.Identity.IsAuthenticated)
            {
                // A claim matches when the part of its type after the last '/' is "primarysid", so
                // a URI-style claim type counts.
                string userSerial = httpContextAccessor.HttpContext.User.Claims.FirstOrDefault(a =>
                 a.Type.Split('/').Last() == "primarysid").Value;
                PatientManager = new PatientManager(Config.Value.FirebaseClient, userSerial);
            }
            else
            {
                // Anonymous requests get a manager built without a user serial.
                PatientManager = new PatientManager(Config.Value.FirebaseClient);
            }
        }
        // GET: TestController
        public ActionResult Index()
        {
            return View();
        }

        // GET: TestController/Details/5
        public ActionResult Details(int id)
        {
            return View();
        }

     
        // GET: TestController/Create
        [Authorize]
        public ActionResult Create()
        {
            return View(new Patient());
        }

        // POST: TestController/Create
        [Authorize]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Create(Patient patient)
        {
            try
            {
                // An invalid model returns JSON 0 instead of redisplaying the form.
                if (ModelState.IsValid)
                {

                await PatientManager.AddPatient(patient);
                    var patients = await PatientManager.GetAllPatient();
                    // Returns the key of whatever record comes first in the full list that
                    // GetAllPatient returns.
                    return Json(patients.First().Key);
                }
               return Json(0);
            }
            catch
            {
                // Any exception from adding or reading patients becomes a Problem response.
                return Problem();
            }
        }
        [NonAction]
        static byte[] BitmapToBytesCode(Bitmap image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // The image is encoded as PNG, and ToArray copies the bytes out before the using
                // block disposes the stream.
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
        /// <summary>
        /// A missing port becomes -1, which UriBuilder treats as the scheme's default, so no port
        /// appears in the URI. The path is fixed and the request's query string is kept.
        /// </summary>
        [NonAction]
        public Uri GetUri(HttpRequest request) =>
    new UriBuilder
    {
        Scheme = request.Scheme,
        Host = request.Host.Host,
        Port = request.Host.Port ?? -1,
        Path = "Test/Report",
        Query = request.QueryString.ToString()
    }.Uri;
        // GET: TestController/Edit/5
        public ActionResult Edit(int id)
        {
            return View();
        }
        public async Task<ActionResult> Report(string id )
        {

            // Every patient is loaded and matched by Key, and an unknown id gives 404.
            var patinets = await PatientManager.GetAllPatient();
            var patient = patinets.FirstOrDefault(a => a.Key == id);
            if (patient == null)
            {
                return NotFound();
            }

            var uri = GetUri(Request).ToString() +"/" + id;

            using QRCodeGenerator qrGenerator = new QRCodeGenerator();
            using QRCodeData qrCodeData = qrGenerator.CreateQrCode(uri, QRCodeGenerator.ECCLevel.Q);
            using QRCode qrCode = new QRCode(qrCodeData);
            using Bitmap qrCodeImage = qrCode.GetGraphic(20);
           
           
            // The QR code uses error-correction level Q at 20 pixels per module, and its PNG bytes
            // are put on the patient so the view can show them.
            patient.QR = BitmapToBytesCode(qrCodeImage);
         

            // Renders the Report view as an A4 PDF with all margins set to zero.
            return new Rotativa.AspNetCore.ViewAsPdf("Report",patient) {PageSize= Rotativa.AspNetCore.Options.Size.A4 ,PageMargins= new Rotativa.AspNetCore.Options.Margins(0, 0, 0, 0)};

        }

        /// <summary>
        /// Same lookup and QR as Report, but it renders the PrintReport view; the QR still points
        /// at the Test/Report URL.
        /// </summary>
        public async Task<ActionResult> PrintReport(string id)
        {

            var patinets = await PatientManager.GetAllPatient();
            var patient = patinets.FirstOrDefault(a => a.Key == id);
            if (patient == null)
            {
                return NotFound();
            }
            var uri = GetUri(Request).ToString() + "/" + id;
            using QRCodeGenerator qrGenerator = new QRCodeGenerator();
            using QRCodeData qrCodeData = qrGenerator.CreateQrCode(uri, QRCodeGenerator.ECCLevel.Q);
            using QRCode qrCode = new QRCode(qrCodeData);
            using Bitmap qrCodeImage = qrCode.GetGraphic(20);

            patient.QR = BitmapToBytesCode(qrCodeImage);


            return new Rotativa.AspNetCore.ViewAsPdf("PrintReport", patient) { PageSize = Rotativa.AspNetCore.Options.Size.A4, PageMargins = new Rotativa.AspNetCore.Options.Margins(0, 0, 0, 0) };


        }
        [Authorize]
        public async Task<ActionResult> List(DateTime ResultDate_From, DateTime ResultDate_To, byte? Caller, int? pageNum = 1, int? pagesize = 5)
        {
            var testlst = await PatientManager.GetAllPatient();
            // A date left at DateTime.MinValue turns off that bound. Only date parts are compared
            // and both ends are inclusive, so a result at any time on the To day is kept.
            var list = testlst.Where(a => (ResultDate_From == DateTime.MinValue || a.ResultDate.Date >= ResultDate_From.Date)
                      && (ResultDate_To == DateTime.MinValue || a.ResultDate.Date <= ResultDate_To.Date)).Select(a => new ListTest()
                      {
                          Name = a.Name,                    
                          Key = a.Key,
                          PassportNumber = a.PassportNumber,
                          ResultDate = a.ResultDate.ToString(),
                          TestName = a.TestName,
                          ExamDate=a.ExamDate.ToString()
                          

                      });
          // The defaults give page 1 with 5 items; the helper returns that page's items, a page
          // count and a total.
          var (list1, pagenum, totalnum) = PaggingManger<ListTest>.CreateWithPageNum(list, pagesize.Value, pageNum.Value);
            ViewBag.PagesNum = pagenum;
            ViewBag.TotalNum = totalnum;
            // Any Caller value switches the response to JSON carrying the same page data as the
            // view.
            return (Caller == null) ? View(list1) : Json(new
            {
                List = list1,
                PagesNum =pagenum,
                TotalNum=totalnum

            });
        }
        [Authorize(Roles = "Admin")]
        public async Task<ActionResult> Delete(string id)
        {
            var test = await PatientManager.GetOnePatient(id);
            return View(test);
        }
        [Authorize(Roles = "Admin")]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Delete(string id, Patient data)
        {
            // The posted Patient is not used; only id selects the record to delete.
            await PatientManager.Delete(id);
            return RedirectToAction("List");
        }
    }
}
