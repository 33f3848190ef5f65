// Stand-in for the company's web API and for the weather and reverse-geocoding services the app
// calls. It listens on loopback only and keeps its state in memory, seeded from dados.json.
SolmeVo.Api.ApiStandIn.Create(args).Run();
