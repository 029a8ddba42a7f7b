// The caller's part: print a receipt on the printer at 127.0.0.1:<port> (the device stand-in).
using Plugin.TalroVik.Abstractions;
using Plugin.TalroVik.PlatformImplementations;

// The port comes from the first argument, or 9100 if none is given; a non-numeric argument makes
// int.Parse throw before anything connects.
int port = args.Length > 0 ? int.Parse(args[0]) : 9100;
const int printerId = 10;

// The factory returns a general controller, so the cast throws if TYPE_PRINTER does not give an
// MPosControllerPrinter; printerId is passed again to openService.
var printer = (MPosControllerPrinter)MPosControllerUtil.CreateController((int)MPosDeviceType.TYPE_PRINTER, printerId);
Console.WriteLine("selectInterface: " + printer.selectInterface((int)MPosInterfaceType.TYPE_ETHERNET, "127.0.0.1:" + port));
Console.WriteLine("selectCommandMode: " + printer.selectCommandMode((int)MPosCommandMode.STAR_IMPACT));
Console.WriteLine("openService: " + await printer.openService(printerId, 3));
// The model name comes back through the callback, so its line is printed separately from the
// call's own result.
Console.WriteLine("getModelName: " + await printer.getModelName(name => Console.WriteLine("  model name: " + name)));
Console.WriteLine("printText: " + await printer.printText("Hello from TalroVik\n", new MPosFontAttribute { Alignment = MPosAlignment.MPOS_ALIGNMENT_CENTER }));
Console.WriteLine("printQRCode: " + await printer.printQRCode("https://example.com", (int)MPos2dCodeType.Model2, (int)MPosAlignment.MPOS_ALIGNMENT_CENTER, 4, (int)MPosQRCodeECCLevel.M));
Console.WriteLine("cutPaper: " + await printer.cutPaper(true, true));
// Nothing here catches exceptions, so if an earlier await throws, closeService is never reached.
Console.WriteLine("closeService: " + await printer.closeService());
