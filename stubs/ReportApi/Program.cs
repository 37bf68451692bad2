// Stand-in for the report app's web API, which is not part of this repository: started with
// --urls (127.0.0.1 only) and, optionally, --data <file>; it serves what Server computes from the
// data file.
var data = args.SkipWhile(a => a != "--data").Skip(1).FirstOrDefault() ?? Path.Combine(AppContext.BaseDirectory, "data.json");
var app = ReportApi.Server.Create(data, args);
app.Run();
