// Stand-in for Rotativa.AspNetCore: renders the view to HTML and has Debian's wkhtmltopdf turn it into the PDF.
using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace Rotativa.AspNetCore
{
    /// <summary>
    /// Renders the view into a memory buffer, then pipes that HTML through the wkhtmltopdf command
    /// and streams its PDF output as the response.
    /// </summary>
    public class ViewAsPdf : ViewResult
    {
        public ViewAsPdf(string viewName, object model)
        {
            ViewName = viewName;
            ViewData = new ViewDataDictionary(new EmptyModelMetadataProvider(), new()) { Model = model };
        }

        public Options.Size PageSize { get; set; }
        public Options.Margins PageMargins { get; set; }

        public override async Task ExecuteResultAsync(ActionContext context)
        {
            var response = context.HttpContext.Response;
            var body = response.Body;
            var html = new MemoryStream();
            response.Body = html;
            await base.ExecuteResultAsync(context);
            response.Body = body;
            var m = PageMargins;
            var pdf = Process.Start(new ProcessStartInfo("wkhtmltopdf", $"-q -s {PageSize} -T {m.Top} -R {m.Right} -B {m.Bottom} -L {m.Left} - -") { RedirectStandardInput = true, RedirectStandardOutput = true });
            html.Position = 0;
            await html.CopyToAsync(pdf.StandardInput.BaseStream);
            pdf.StandardInput.Close();
            response.ContentType = "application/pdf";
            await pdf.StandardOutput.BaseStream.CopyToAsync(body);
        }
    }
}

namespace Rotativa.AspNetCore.Options
{
    public enum Size { A4 }

    public record Margins(int Top, int Right, int Bottom, int Left);
}
