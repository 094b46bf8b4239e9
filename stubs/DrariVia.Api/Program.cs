// Small working replacement of the shop's web API that DrariVia's pages post to
// (StaticVariable.AddressApi + "<Name>"); the endpoints are in ShopApi.cs, the data in Store.cs.
// Start: dotnet run --project stubs/DrariVia.Api (address from --urls, default http://127.0.0.1:5080).
var url = new ConfigurationBuilder().AddCommandLine(args).Build()["urls"] ?? "http://127.0.0.1:5080";
DrariVia.Api.ShopApi.Build(url).Run();
