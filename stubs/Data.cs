// Stand-in de TESTE das APIs MU e Ideris (não é a API real): dados em memória, tokens e utilidades comuns
// (filtro pelos campos da query, paginação, envelopes de resposta).
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Stubs;

public sealed class Db(JsonObject seed)
{
    public JsonObject Mu { get; } = seed["mu"]!.AsObject();
    public JsonObject Enterprise { get; } = seed["enterprise"]!.AsObject();
    public JsonObject Ideris { get; } = seed["ideris"]!.AsObject();

    private readonly Dictionary<string, JsonObject> _tokensMu = new();
    private readonly byte[] _chaveJwt = RandomNumberGenerator.GetBytes(32);

    public string EmitirTokenMu(JsonObject usuario)
    {
        var token = Guid.NewGuid().ToString("N");
        _tokensMu[token] = usuario;
        return token;
    }

    public JsonObject? UsuarioMu(string? token) =>
        token != null && _tokensMu.TryGetValue(token, out var u) ? u : null;

    public string EmitirJwt(string sujeito)
    {
        var agora = DateTimeOffset.UtcNow;
        var cabecalho = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
        var carga = B64(Encoding.UTF8.GetBytes(new JsonObject
        {
            ["sub"] = sujeito,
            ["iat"] = agora.ToUnixTimeSeconds(),
            ["exp"] = agora.AddHours(6).ToUnixTimeSeconds(),
        }.ToJsonString()));
        return $"{cabecalho}.{carga}.{Assinar(cabecalho + "." + carga)}";
    }

    public bool JwtValido(string authorization)
    {
        if (!authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return false;
        var partes = authorization[7..].Trim().Split('.');
        if (partes.Length != 3 || !CryptographicOperations.FixedTimeEquals(
                Encoding.ASCII.GetBytes(Assinar(partes[0] + "." + partes[1])), Encoding.ASCII.GetBytes(partes[2])))
            return false;
        var b64 = partes[1].Replace('-', '+').Replace('_', '/');
        var carga = JsonNode.Parse(Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=')));
        return carga?["exp"]?.GetValue<long>() > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    private string Assinar(string dados) => B64(HMACSHA256.HashData(_chaveJwt, Encoding.UTF8.GetBytes(dados)));

    private static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}

public static class J
{
    public static readonly JsonNodeOptions Opt = new() { PropertyNameCaseInsensitive = true };

    // Parâmetros de query que não são campos de dados.
    private static readonly string[] NaoFiltrar = ["token", "offset", "limit", "NumeroPagina", "TamanhoPagina"];

    public static JsonObject Obj() => new(Opt);

    public static JsonArray Lista(JsonObject raiz, string nome) => (JsonArray)(raiz[nome] ??= new JsonArray(Opt));

    public static IEnumerable<JsonObject> Linhas(JsonObject raiz, string nome) => Lista(raiz, nome).OfType<JsonObject>();

    public static string? S(JsonNode? n) => n switch
    {
        null => null,
        JsonValue v when v.TryGetValue<string>(out var s) => s,
        _ => n.ToJsonString(),
    };

    public static int I(JsonNode? n) => int.TryParse(S(n), NumberStyles.Any, CultureInfo.InvariantCulture, out var i) ? i : 0;

    public static decimal Dec(JsonNode? n) => decimal.TryParse(S(n), NumberStyles.Any, CultureInfo.InvariantCulture, out var d) ? d : 0;

    public static bool B(JsonNode? n) => B(S(n));

    public static bool B(string? s) => bool.TryParse(s, out var b) && b;

    public static DateTime? D(JsonNode? n) => D(S(n));

    public static DateTime? D(string? s) => DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

    // Novo objeto com os campos pedidos ("Destino=Origem" para renomear).
    public static JsonObject Campos(JsonObject origem, params string[] campos)
    {
        var novo = Obj();
        foreach (var c in campos)
        {
            var (para, de) = c.Contains('=') ? (c.Split('=')[0], c.Split('=')[1]) : (c, c);
            novo[para] = origem[de]?.DeepClone();
        }
        return novo;
    }

    public static int QI(IQueryCollection q, string nome) => int.TryParse(q[nome], out var i) ? i : 0;

    public static bool Igual(string? a, string? b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

    public static string Agora() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);

    public static async Task<JsonObject> Corpo(HttpRequest r)
    {
        var texto = await new StreamReader(r.Body).ReadToEndAsync();
        return JsonNode.Parse(texto, Opt) as JsonObject ?? Obj();
    }

    public static int ProximoId(IEnumerable<JsonObject> linhas, string campo = "Id") =>
        linhas.Select(l => I(l[campo])).DefaultIfEmpty(0).Max() + 1;

    // Filtra pelas propriedades da query (nomes = propriedades do DTO de filtro, sem distinguir maiúsculas).
    // Valor vazio ou "0" conta como não informado (os filtros do programa mandam int não anuláveis como 0);
    // parâmetro que a linha não tem não filtra.
    public static IEnumerable<JsonObject> Filtrar(IEnumerable<JsonObject> linhas, IQueryCollection q, params string[] ignorar) =>
        q.Where(p => !NaoFiltrar.Concat(ignorar).Contains(p.Key, StringComparer.OrdinalIgnoreCase))
         .Select(p => (p.Key, Valor: p.Value.ToString()))
         .Where(p => p.Valor != "" && p.Valor != "0")
         .Aggregate(linhas, (atual, p) => atual.Where(l => !l.ContainsKey(p.Key) || Combina(l[p.Key], p.Valor)))
         .ToList();

    private static bool Combina(JsonNode? campo, string valor) =>
        decimal.TryParse(S(campo), NumberStyles.Any, CultureInfo.InvariantCulture, out var a)
        && decimal.TryParse(valor, NumberStyles.Any, CultureInfo.InvariantCulture, out var b)
            ? a == b
            : Igual(S(campo), valor);

    // PageMessageDto da MU, pelos campos NumeroPagina/TamanhoPagina do filtro (padrão 1 e 50).
    public static JsonObject Pagina(IEnumerable<JsonNode> linhas, IQueryCollection q)
    {
        var todas = linhas.ToList();
        var pagina = Math.Max(1, QI(q, "NumeroPagina"));
        var tamanho = QI(q, "TamanhoPagina") is > 0 and var t ? t : 50;
        var paginas = (todas.Count + tamanho - 1) / tamanho;
        return new JsonObject
        {
            ["Entities"] = new JsonArray(todas.Skip((pagina - 1) * tamanho).Take(tamanho).Select(l => l.DeepClone()).ToArray()),
            ["ActualPage"] = pagina,
            ["IsLastPage"] = pagina >= paginas,
            ["PageCount"] = paginas,
            ["PageSize"] = tamanho,
            ["RowsCount"] = todas.Count,
            ["StartIndex"] = (pagina - 1) * tamanho,
        };
    }

    // Envelope {HasError, Error, Data} dos endpoints "ComResponse" da MU (status 200 mesmo com erro de negócio).
    public static IResult Ok(JsonNode? dado) =>
        Results.Json(new JsonObject { ["HasError"] = false, ["Error"] = null, ["Data"] = dado?.DeepClone() });

    public static IResult Falha(string mensagem) =>
        Results.Json(new JsonObject { ["HasError"] = true, ["Error"] = new JsonObject { ["UserMessage"] = mensagem }, ["Data"] = null });

    // Endpoints "SemResponse": o dado puro; erro de negócio é 400 {"Message"}.
    public static IResult Puro(JsonNode? dado) => Results.Json(dado?.DeepClone());

    public static IResult Recusa(string mensagem, int status = 400) =>
        Results.Json(new JsonObject { ["Message"] = mensagem }, statusCode: status);

    public static JsonArray Array(IEnumerable<JsonNode> itens) => new(itens.Select(i => i.DeepClone()).ToArray());
}
