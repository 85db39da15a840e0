// Stand-in de TESTE da API Ideris em /ideris/ — não é a API real.
// Só os endpoints que IderisRepository chama. Respostas no envelope {"result": ..., "paging": {...}} (IderisResultDto).
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static Stubs.J;

namespace Stubs;

public static class IderisApi
{
    public static void MapIderis(this WebApplication app, Db db)
    {
        var ideris = app.MapGroup("/ideris");
        var d = db.Ideris;

        IResult Resultado(JsonNode? dado) => Results.Json(new JsonObject { ["result"] = dado?.DeepClone() });
        IResult Erro(int status, string mensagem) => Results.Json(new JsonObject { ["message"] = mensagem }, statusCode: status);
        IResult Paginado(IEnumerable<JsonObject> linhas, HttpRequest r)
        {
            var todas = linhas.ToList();
            var offset = Math.Max(0, QI(r.Query, "offset"));
            var limit = QI(r.Query, "limit") is > 0 and var l ? Math.Min(l, 50) : 50;
            var pagina = todas.Skip(offset).Take(limit).ToList();
            return Results.Json(new JsonObject
            {
                ["result"] = Array(pagina),
                ["paging"] = new JsonObject { ["Total"] = todas.Count, ["Offset"] = offset, ["Limit"] = limit, ["Count"] = pagina.Count },
            });
        }
        JsonObject? Status(int id) => Linhas(d, "status").FirstOrDefault(s => I(s["Id"]) == id);
        JsonObject? Pedido(int id) => Linhas(d, "pedidos").FirstOrDefault(p => I(p["Id"]) == id);
        JsonObject? Sku(string? sku) => Linhas(d, "skus").FirstOrDefault(s => Igual(S(s["Sku"]), sku));
        JsonObject ComStatus(JsonObject pedido)
        {
            var v = (JsonObject)pedido.DeepClone();
            v["statusDescription"] = S(Status(I(pedido["statusId"]))?["Description"]);
            return v;
        }
        string? SkuInvalido(JsonObject b) =>
            string.IsNullOrWhiteSpace(S(b["Title"])) ? "Título do SKU não informado."
            : !Regex.IsMatch(S(b["Sku"]) ?? "", "^[A-Za-z0-9._-]+$") ? $"SKU [{S(b["Sku"])}] inválido: use só letras, números, '.', '-' e '_'."
            : null;

        // Corpo: a chave de acesso como string JSON; resposta: o JWT puro em text/plain.
        ideris.MapPost("/login", async (HttpRequest r) =>
        {
            var texto = (await new StreamReader(r.Body).ReadToEndAsync()).Trim();
            var chave = texto.StartsWith('"') ? JsonNode.Parse(texto)?.GetValue<string>() : texto;
            return chave == S(d["chaveLogin"]) ? Results.Text(db.EmitirJwt(chave!), "text/plain") : Erro(401, "Chave de acesso inválida.");
        });

        ideris.MapGet("/category/search", (HttpRequest r) => Paginado(Linhas(d, "categorias"), r));
        ideris.MapGet("/brand/search", (HttpRequest r) => Paginado(Linhas(d, "marcas"), r));
        ideris.MapGet("/department/search", (HttpRequest r) => Paginado(Linhas(d, "departamentos"), r));
        ideris.MapGet("/status/search", (HttpRequest r) => Paginado(Linhas(d, "status"), r));

        // ---- Pedidos
        ideris.MapGet("/order/search", (HttpRequest r) =>
        {
            var q = r.Query;
            var (inicio, fim) = (D(q["startDate"]), D(q["endDate"]));
            var pedidos = Linhas(d, "pedidos").Where(p =>
                (QI(q, "statusId") == 0 || I(p["statusId"]) == QI(q, "statusId"))
                && (string.IsNullOrEmpty(q["orderPackId"]) || Igual(S(p["orderPackId"]), q["orderPackId"]))
                && (string.IsNullOrEmpty(q["marketplace"]) || Igual(S(p["marketplaceName"]), q["marketplace"]))
                && (string.IsNullOrEmpty(q["orderCode"]) || Igual(S(p["code"]), q["orderCode"]))
                && (inicio == null || D(p["created"]) >= inicio)
                && (fim == null || D(p["created"]) <= fim));
            return Paginado(pedidos.Select(p => Campos(ComStatus(p), "Id", "code", "created", "marketplaceName", "statusId", "statusDescription", "orderPackId")), r);
        });
        ideris.MapGet("/order/{id:int}", (int id) => Pedido(id) is { } p ? Resultado(ComStatus(p)) : Erro(404, $"Pedido [{id}] não encontrado."));
        ideris.MapPut("/order", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (Pedido(I(b["orderId"])) is not { } p) return Erro(404, $"Pedido [{I(b["orderId"])}] não encontrado.");
            if (Status(I(b["statusId"])) == null) return Erro(400, $"Status [{I(b["statusId"])}] não existe.");
            if (B(p["statusBloqueado"])) return Erro(400, $"Pedido [{I(b["orderId"])}] bloqueado no marketplace: o status não pode ser alterado.");
            p["statusId"] = I(b["statusId"]);
            return Resultado(new JsonObject { ["AtualizadoComSucesso"] = true });
        });
        ideris.MapPost("/order/{id:int}/invoice", async (int id, HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (Pedido(id) == null) return Erro(404, $"Pedido [{id}] não encontrado.");
            if (Linhas(d, "notas").Any(n => I(n["IdPedido"]) == id)) return Erro(400, $"Pedido [{id}] já possui nota fiscal.");
            b["IdPedido"] = id;
            Lista(d, "notas").Add(b);
            return Resultado(Campos(b, "IdPedido", "NumeroNota", "SerieNota", "ChaveNota"));
        });
        ideris.MapGet("/order/{id:int}/invoice", (int id) =>
            Linhas(d, "notas").FirstOrDefault(n => I(n["IdPedido"]) == id) is { } n ? Resultado(n) : Erro(404, $"Pedido [{id}] sem nota fiscal."));

        // ---- SKUs e estoque
        ideris.MapPost("/Sku", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (SkuInvalido(b) is { } motivo) return Erro(400, motivo);
            if (Sku(S(b["Sku"])) is { } existente) return Erro(400, $"SKU [{S(b["Sku"])}] já cadastrado (id {I(existente["Id"])}).");
            b["Id"] = ProximoId(Linhas(d, "skus"));
            Lista(d, "skus").Add(b);
            return Resultado(I(b["Id"]));
        });
        ideris.MapPut("/Sku", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (SkuInvalido(b) is { } motivo) return Erro(400, motivo);
            if (Linhas(d, "skus").FirstOrDefault(s => I(s["Id"]) == I(b["Id"])) is not { } sku) return Erro(404, $"SKU id [{I(b["Id"])}] não encontrado.");
            if (Sku(S(b["Sku"])) is { } outro && outro != sku) return Erro(400, $"SKU [{S(b["Sku"])}] já usado pelo id {I(outro["Id"])}.");
            foreach (var (campo, valor) in b.ToList()) sku[campo] = valor?.DeepClone();
            return Resultado(I(sku["Id"]));
        });
        ideris.MapGet("/sku/code/{sku}", (string sku) => Sku(sku) is { } s ? Resultado(s) : Erro(404, $"SKU [{sku}] não encontrado."));
        ideris.MapPut("/sku/stock", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (Sku(S(b["Sku"])) is not { } sku) return Erro(400, $"SKU [{S(b["Sku"])}] não encontrado.");
            var estoques = Lista(sku, "Stocks");
            if (estoques.Count == 0) estoques.Add(new JsonObject(Opt) { ["warehouseId"] = 0, ["currentStock"] = 0 });
            estoques[0]!["currentStock"] = I(b["CurrentStock"]);
            return Resultado(true);
        });

        // ---- Modelos de anúncio (um por SKU)
        ideris.MapPost("/listingModel", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (Sku(S(b["Sku"])) == null) return Erro(400, $"SKU [{S(b["Sku"])}] não cadastrado: cadastre o SKU antes do modelo de anúncio.");
            if (Linhas(d, "modelosAnuncio").Any(m => Igual(S(m["Sku"]), S(b["Sku"])))) return Erro(400, $"Já existe modelo de anúncio para o SKU [{S(b["Sku"])}].");
            b["Id"] = ProximoId(Linhas(d, "modelosAnuncio"));
            Lista(d, "modelosAnuncio").Add(b);
            return Resultado(S(b["Id"]));
        });
        ideris.MapPut("/listingModel", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (Linhas(d, "modelosAnuncio").FirstOrDefault(m => I(m["Id"]) == I(b["Id"])) is not { } modelo) return Erro(404, $"Modelo de anúncio [{I(b["Id"])}] não encontrado.");
            foreach (var (campo, valor) in b.ToList()) modelo[campo] = valor?.DeepClone();
            return Resultado(S(modelo["Id"]));
        });
        ideris.MapGet("/listingModel/search", (HttpRequest r) =>
            Paginado(Linhas(d, "modelosAnuncio").Where(m => string.IsNullOrEmpty(r.Query["sku"]) || Igual(S(m["Sku"]), r.Query["sku"])), r));
    }
}
