// Stand-in for the shop's catalog and order server. GET serves the files under catalog/
// (products.cfg, downloads/*.7z); POST /order takes the form that ScreenCapture.sendOrder sends
// (theFile, theOrder, theExcel), saves the three files under the orders folder and prints the order.
// Settings: --urls, --catalog DIR (default: catalog/ beside the program), --orders DIR (default ./orders).
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;

public static class OrderServer {
	public static WebApplication Build(string[] args) {
		WebApplication app = WebApplication.CreateBuilder(args).Build();
		string catalog = Path.GetFullPath(app.Configuration["catalog"] ?? Path.Combine(AppContext.BaseDirectory, "catalog"));
		string orders = app.Configuration["orders"] ?? "orders";
		app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(catalog), ServeUnknownFileTypes = true });
		app.MapPost("/order", async (HttpRequest request) => {
			IFormCollection form = await request.ReadFormAsync();
			IFormFile[] parts = new[] { "theFile", "theOrder", "theExcel" }.Select(n => form.Files[n]).ToArray();
			if (parts.Any(p => p == null)) return Results.BadRequest("theFile, theOrder and theExcel are needed");
			Directory.CreateDirectory(orders);
			foreach (IFormFile part in parts) {
				using (FileStream file = File.Create(Path.Combine(orders, Path.GetFileName(part.FileName)))) await part.CopyToAsync(file);
			}
			using (var reader = new StreamReader(parts[1].OpenReadStream())) Console.WriteLine(await reader.ReadToEndAsync());
			return Results.Ok("saved");
		});
		return app;
	}

	public static void Main(string[] args) {
		Build(args).Run();
	}
}
