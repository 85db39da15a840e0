// Stand-in de TESTE das APIs MU (ERP) e Ideris (hub de e-commerce) — não é nenhuma das APIs reais.
// Um só programa em http://127.0.0.1:5080: MU em /mu/, MU "enterprise" em /enterprise/, Ideris em /ideris/.
// Dados em memória, carregados na partida de um seed JSON (1º argumento; padrão: seed.json da pasta stubs).
// Imprime uma linha por requisição: método, caminho+query, corpo.
using System.Text.Json.Nodes;
using Stubs;

var seedPath = args.Length > 0 ? Path.GetFullPath(args[0]) : AcharSeedPadrao();
var db = new Db(JsonNode.Parse(File.ReadAllText(seedPath), J.Opt)!.AsObject());

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls("http://127.0.0.1:5080");
var app = builder.Build();

var gate = new SemaphoreSlim(1); // uma requisição por vez: os dados em memória não precisam de outras travas
app.Use(async (ctx, next) =>
{
    ctx.Request.EnableBuffering();
    var corpo = await new StreamReader(ctx.Request.Body, leaveOpen: true).ReadToEndAsync();
    ctx.Request.Body.Position = 0;
    Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} {corpo.ReplaceLineEndings(" ")}");

    var caminho = ctx.Request.Path;
    string? negado = null;
    if (caminho.StartsWithSegments("/mu") && !caminho.StartsWithSegments("/mu/seguranca/autenticar")
        && !caminho.StartsWithSegments("/mu/comum/obterversoes") && db.UsuarioMu(ctx.Request.Query["token"]) == null)
        negado = "Token MU inválido ou ausente.";
    else if (caminho.StartsWithSegments("/enterprise") && db.UsuarioMu(ctx.Request.Headers.Authorization.ToString().Trim()) == null)
        negado = "Token MU inválido ou ausente no cabeçalho Authorization.";
    else if (caminho.StartsWithSegments("/ideris") && !caminho.StartsWithSegments("/ideris/login")
        && !db.JwtValido(ctx.Request.Headers.Authorization.ToString()))
        negado = "Bearer token Ideris inválido, expirado ou ausente.";

    if (negado != null)
    {
        ctx.Response.StatusCode = 401;
        await ctx.Response.WriteAsJsonAsync(new JsonObject { ["Message"] = negado });
        return;
    }

    await gate.WaitAsync();
    try { await next(); } finally { gate.Release(); }
});

app.MapMu(db);
app.MapEnterprise(db);
app.MapIderis(db);

Console.WriteLine($"Stubs MU/Ideris em http://127.0.0.1:5080 (seed: {seedPath})");
app.Run();

static string AcharSeedPadrao()
{
    var candidatos = new[]
    {
        Path.Combine(Directory.GetCurrentDirectory(), "seed.json"),
        Path.Combine(Directory.GetCurrentDirectory(), "stubs", "seed.json"),
        Path.Combine(AppContext.BaseDirectory, "seed.json"),
    };
    return candidatos.FirstOrDefault(File.Exists) ?? throw new FileNotFoundException("seed.json não encontrado; informe o caminho como 1º argumento.");
}
