// Stand-in de TESTE da API MU (ERP) em /mu/ e da API MU "enterprise" em /enterprise/ — não é a API real.
// Só os endpoints que MURepository/MURepositoryBase chamam, com as regras de que o monitor depende.
using System.Text.Json.Nodes;
using static Stubs.J;

namespace Stubs;

public static class MuApi
{
    public static void MapMu(this WebApplication app, Db db)
    {
        var mu = app.MapGroup("/mu");
        var d = db.Mu;

        // OidPlataforma 0 (não informado) = plataforma do usuário dono do token.
        int Plataforma(HttpRequest r, int informado) => informado > 0 ? informado : I(db.UsuarioMu(r.Query["token"])?["OidPlataforma"]);
        JsonObject? Produto(string? codigoErp) => Linhas(d, "produtos").FirstOrDefault(p => Igual(S(p["CodigoProdutoErp"]), codigoErp));
        JsonObject? PedidoErp(int numero) => Linhas(d, "pedidos").FirstOrDefault(p => I(p["Numero"]) == numero);
        JsonObject? Controle(int oid, string? numeroIntegrador) => Linhas(d, "controlesPedido")
            .FirstOrDefault(c => I(c["OidPlataforma"]) == oid && Igual(S(c["NumeroPedidoIntegrador"]), numeroIntegrador));
        JsonObject? Nota(int numOrd) => Linhas(d, "notas").FirstOrDefault(n => I(n["NumOrd"]) == numOrd);

        // ---- Sessão, versão, cadastros básicos
        mu.MapPost("/seguranca/autenticar", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            var u = Linhas(d, "usuarios").FirstOrDefault(x => S(x["Usuario"]) == S(b["Usuario"]) && S(x["Senha"]) == S(b["Senha"]));
            return Results.Json(u == null
                ? new JsonObject { ["Error"] = "Usuário ou senha inválidos." }
                : new JsonObject { ["Token"] = db.EmitirTokenMu(u) });
        });
        mu.MapGet("/comum/obterversoes", () => Puro(d["versao"]));
        mu.MapGet("/comum/ObterDataHoraBancoDeDados", () => Ok(Agora()));
        mu.MapGet("/comum/estados", () => Puro(d["estados"]));
        mu.MapGet("/empresa/filial/ListarFiliaisDadosBasicos", () => Puro(d["filiais"]));
        mu.MapGet("/comum/cidades", (HttpRequest r) => Puro(Array(Linhas(d, "cidades").Where(c =>
            I(c["CodigoEstado"]) == QI(r.Query, "CodigoEstado")
            && (string.IsNullOrEmpty(r.Query["NomeCidade"]) || Igual(S(c["Nome"]), r.Query["NomeCidade"]))))));

        // ---- Categoria, subcategoria, marca, departamento: um por Codigo+OidPlataforma
        foreach (var (rota, lista, nome) in new[]
                 {
                     ("CategoriaECommerce", "categorias", "categoria"), ("SubCategoriaECommerce", "subcategorias", "subcategoria"),
                     ("MarcaECommerce", "marcas", "marca"), ("DepartamentoECommerce", "departamentos", "departamento"),
                 })
        {
            var nomeMaiusculo = char.ToUpper(nome[0]) + nome[1..];
            JsonObject? Achar(int codigo, int oid) => Linhas(d, lista).FirstOrDefault(x => I(x["Codigo"]) == codigo && I(x["OidPlataforma"]) == oid);

            mu.MapPost("/produto/" + rota, async (HttpRequest r) =>
            {
                var b = await Corpo(r);
                var (codigo, oid) = (I(b["Codigo"]), Plataforma(r, I(b["OidPlataforma"])));
                if (codigo <= 0 || string.IsNullOrWhiteSpace(S(b["Descricao"])))
                    return Falha($"Não foi possível inserir {nome}! Motivo: Código e Descrição são obrigatórios.");
                if (Achar(codigo, oid) != null)
                    return Falha($"Não foi possível inserir {nome}! Motivo: {nomeMaiusculo} já cadastrada para Código [{codigo}] e OidPlataforma [{oid}] informados.");
                var novo = new JsonObject(Opt) { ["Id"] = ProximoId(Linhas(d, lista)), ["Codigo"] = codigo, ["Descricao"] = S(b["Descricao"]), ["OidPlataforma"] = oid };
                Lista(d, lista).Add(novo);
                return Ok(novo);
            });

            if (lista is "categorias" or "subcategorias")
            {
                mu.MapGet("/produto/" + rota, (HttpRequest r) => Ok(Achar(QI(r.Query, "Codigo"), Plataforma(r, QI(r.Query, "OidPlataforma")))));
                mu.MapDelete("/produto/" + rota, (HttpRequest r) =>
                    Achar(QI(r.Query, "Codigo"), Plataforma(r, QI(r.Query, "OidPlataforma"))) is { } x
                        ? Ok(Lista(d, lista).Remove(x))
                        : Falha($"{nomeMaiusculo} não encontrada para Código [{r.Query["Codigo"]}] e OidPlataforma [{r.Query["OidPlataforma"]}] informados."));
            }
        }

        // ---- Produtos e estoque
        mu.MapGet("/produto/ProdutoECommerce", (HttpRequest r) =>
        {
            var desde = D(r.Query["DataAtualizacao"]);
            var alterados = Filtrar(Linhas(d, "produtos"), r.Query, "DataAtualizacao").Where(p => desde == null || D(p["DataAtualizacao"]) > desde);
            return Ok(Pagina(alterados, r.Query));
        });
        mu.MapPost("/produto/ProdutoECommerceAtualizar", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            var p = Linhas(d, "produtos").FirstOrDefault(x => I(x["IdProdutoErp"]) == I(b["IdProdutoErp"]));
            if (p == null) return Falha($"Produto ERP [{I(b["IdProdutoErp"])}] não encontrado.");
            p["IdProdutoIntegrador"] = I(b["IdProdutoIntegrador"]);
            p["CodigoProdutoIntegrador"] = S(b["CodigoProdutoIntegrador"]) ?? S(p["CodigoProdutoIntegrador"]);
            p["IntegradoSite"] = I(b["IntegradoSite"]);
            return Ok("Integração Produto E-Commerce Atualizada com Sucesso!");
        });
        mu.MapGet("/produto/BuscarProdutoECommerceOuVariacao", (HttpRequest r) =>
            string.IsNullOrEmpty(r.Query["CodigoProdutoIntegrador"])
                ? Falha("Informe CodigoProdutoIntegrador.")
                : Ok(Filtrar(Linhas(d, "produtos"), r.Query).FirstOrDefault() is { } p
                    ? Campos(p, "Id", "IdProdutoErp", "CodigoProdutoErp", "IdProdutoIntegrador", "CodigoProdutoIntegrador", "Referencia", "Nome=Titulo", "Preco=PrecoVenda")
                    : null));
        mu.MapDelete("/produto/FilaIntegracaoECommerce", (HttpRequest r) =>
            Linhas(d, "filaIntegracao").FirstOrDefault(f => I(f["Id"]) == QI(r.Query, "id")) is { } item
                ? Ok(Lista(d, "filaIntegracao").Remove(item))
                : Falha($"Item [{r.Query["id"]}] não encontrado na fila de integração e-commerce."));

        mu.MapGet("/produto/estoque/EstoqueECommerce", (HttpRequest r) =>
        {
            // Com ConsiderarDataUltimaAtualizacaoEstoque só vai o estoque alterado depois do último envio (comum/EstoqueArmazemECommerce).
            // Esses envios são do objeto de integração ESTOQUE: sem ObjetoIntegracao não há envio a comparar e nada fica pendente.
            var soAlterados = B(r.Query["ConsiderarDataUltimaAtualizacaoEstoque"]);
            var doObjetoEstoque = Igual(r.Query["ObjetoIntegracao"], "ESTOQUE");
            var agora = Agora();
            var linhas = Linhas(d, "estoques")
                .Where(e => !soAlterados || doObjetoEstoque && !(D(e["DataUltimoEnvio"]) >= D(e["DataAtualizacaoEstoque"])))
                .Select(e => (e, p: Produto(S(e["CodigoProdutoErp"]))))
                .Where(x => x.p != null)
                .Select(x => new JsonObject(Opt)
                {
                    ["OidPlataforma"] = I(x.p!["OidPlataforma"]),
                    ["IdArmazemErp"] = I(x.e["IdArmazemErp"]),
                    ["CodigoProdutoErp"] = S(x.e["CodigoProdutoErp"]),
                    ["CodigoInternoErp"] = S(x.p["IdProdutoErp"]),
                    ["IdProdutoIntegrador"] = I(x.p["IdProdutoIntegrador"]),
                    ["CodigoProdutoIntegrador"] = S(x.p["CodigoProdutoIntegrador"]),
                    ["QuantidadeDisponivelErp"] = Dec(x.e["QuantidadeDisponivelErp"]),
                    ["QuantidadeReservadaErp"] = Dec(x.e["QuantidadeReservadaErp"]),
                    ["QuantidadeDisponivelASerIntegrada"] = Math.Max(0, Dec(x.e["QuantidadeDisponivelErp"]) - Dec(x.e["QuantidadeReservadaErp"])),
                    ["DataHoraConsulta"] = agora,
                });
            return Ok(Pagina(Filtrar(linhas, r.Query, "ObjetoIntegracao", "ConsiderarDataUltimaAtualizacaoEstoque"), r.Query));
        });
        mu.MapPost("/comum/EstoqueArmazemECommerce", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            var e = Linhas(d, "estoques").FirstOrDefault(x => I(x["IdArmazemErp"]) == I(b["IdArmazemErp"]) && Igual(S(x["CodigoProdutoErp"]), S(b["CodigoProdutoERP"])));
            if (e == null) return Falha($"Estoque do produto [{S(b["CodigoProdutoERP"])}] no armazém [{I(b["IdArmazemErp"])}] não encontrado.");
            e["DataUltimoEnvio"] = (D(b["DataEnvio"]) is { Year: > 1 } envio ? envio : DateTime.Now).ToString("yyyy-MM-ddTHH:mm:ss.fff");
            e["QuantidadeIntegrada"] = Dec(b["QuantidadeDisponivelIntegrada"]);
            return Ok("Estoque Armazem E-Commerce Gravado com Sucesso!");
        });

        // ---- Logs: cada POST acrescenta um registro
        void Log(string rota, string lista, JsonNode resposta) => mu.MapPost(rota, async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            b["Id"] = ProximoId(Linhas(d, lista));
            b["DataHora"] = Agora();
            Lista(d, lista).Add(b);
            return Ok(resposta);
        });
        Log("/comum/MuLogErroSite", "logsErroSite", "MU Log Erro E-Commerce Gravado com Sucesso!");
        Log("/comum/MuLogIntegracaoSite", "logsIntegracaoSite", "MU Log Integração E-Commerce Gravado com Sucesso!");
        Log("/comum/MuLogEstoqueArmazem", "logsEstoqueArmazem", "MU Log Estoque E-Commerce Gravado com Sucesso!");
        Log("/comum/MuLogIntegracaoPedido", "logsIntegracaoPedido", true);
        Log("/comum/ElmahError", "elmahErrors", "Elmah Error Gravado com Sucesso!");
        mu.MapPost("/comum/AtualizarStatusProtocoloLogIntegracaoSite", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            var log = Linhas(d, "logsIntegracaoSite").FirstOrDefault(x => I(x["Id"]) == I(b["Id"]));
            if (log == null) return Falha($"MU Log Integração E-Commerce [{I(b["Id"])}] não encontrado.");
            foreach (var campo in new[] { "StatusProtocolo", "Protocolo", "CodigoProdutoIntegrador" })
                if (S(b[campo]) is { } valor) log[campo] = valor;
            return Ok("Status Protocolo MU Log Integração E-Commerce Atualizado com Sucesso!");
        });
        mu.MapGet("/comum/ObterLogEcommerceProtocoloPendente", (HttpRequest r) => Ok(Pagina(
            Filtrar(Linhas(d, "logsIntegracaoSite"), r.Query, "ObjetoIntegracao").Where(l =>
                Igual(S(l["StatusProtocolo"]), "PENDENTE")
                && (string.IsNullOrEmpty(r.Query["ObjetoIntegracao"]) || Igual(S(l["Objeto"]), r.Query["ObjetoIntegracao"]))), r.Query)));

        // ---- Plataforma, parâmetros, mapeamentos
        mu.MapGet("/comum/ConfiguracaoPlataformaECommerce", (HttpRequest r) => Ok(Array(Filtrar(Linhas(d, "plataformas"), r.Query))));
        mu.MapGet("/comum/ParametrizacoesEcommerce", (HttpRequest r) => Ok(Array(Filtrar(Linhas(d, "parametrizacoes"), r.Query))));
        mu.MapGet("/comum/NomeParametroECommerce", (HttpRequest r) =>
        {
            var nomes = Filtrar(Linhas(d, "parametrizacoes"), r.Query).Select(p => S(p["NomeParametro"])).Distinct()
                .Select(n => (JsonNode)new JsonObject { ["NomeParametro"] = n }).ToArray();
            return nomes.Length > 0 ? Ok(new JsonArray(nomes)) : Falha($"Parâmetro [{r.Query["NomeInternoParametro"]}] não encontrado.");
        });
        mu.MapGet("/comum/parametro", (HttpRequest r) =>
            Linhas(d, "parametros").FirstOrDefault(p => Igual(S(p["NomeInterno"]), r.Query["NomeInterno"]) && I(p["OidItem"]) == QI(r.Query, "OidItem")) is { } p
                ? Puro(p["Valor"])
                : Recusa($"Parâmetro [{r.Query["NomeInterno"]}] não encontrado para o item [{r.Query["OidItem"]}]."));
        mu.MapGet("/comum/MetodoMapeamentoDocumentoECommerce", (HttpRequest r) =>
            Ok(Linhas(d, "metodosMapeamentoDocumento").FirstOrDefault(m => I(m["IdMercadoERP"]) == QI(r.Query, "IdMercadoERP"))));
        mu.MapGet("/Transportadora/MapeamentoTransportadoraECommerce", (HttpRequest r) => Ok(Pagina(Filtrar(Linhas(d, "mapeamentosTransportadora"), r.Query), r.Query)));
        mu.MapGet("/Transportadora/MapeamentoPorMercado", (HttpRequest r) => Ok(Pagina(Filtrar(Linhas(d, "mapeamentosTransportadora"), r.Query), r.Query)));
        mu.MapGet("/planoDePagamento/MapeamentoPlanoPagamentoECommerce", (HttpRequest r) => Ok(Array(Filtrar(Linhas(d, "mapeamentosPlanoPagamento"), r.Query))));
        mu.MapGet("/financeiro/formapagamento/mapeamentoFormaPagamentoTipoDocumentoECommerce", (HttpRequest r) => Ok(Array(Filtrar(Linhas(d, "mapeamentosFormaPagamento"), r.Query))));
        mu.MapGet("/PlanoDePagamento", (HttpRequest r) => Puro(Array(Filtrar(Linhas(d, "planosPagamento"), r.Query))));

        // ---- Pedidos
        mu.MapPost("/venda/orcamento/criar", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            var produtos = (b["Produtos"] as JsonArray)?.OfType<JsonObject>().ToList() ?? [];
            var cidade = S(b["Cliente"]?["CodigoCidade"]);
            var origem = S(b["IdPedidoOrigem"]);
            if (!Linhas(d, "filiais").Any(f => I(f["Oid"]) == I(b["OidFilial"]))) return Recusa($"Filial [{I(b["OidFilial"])}] não cadastrada.");
            if (produtos.Count == 0) return Recusa("Pedido sem produtos.");
            if (produtos.FirstOrDefault(i => Produto(S(i["Codigo"])) == null) is { } semCadastro) return Recusa($"Produto [{S(semCadastro["Codigo"])}] não cadastrado.");
            if (!Linhas(d, "cidades").Any(c => S(c["Codigo"]) == cidade)) return Recusa($"Cidade [{cidade}] não cadastrada.");
            if (!string.IsNullOrEmpty(origem) && Linhas(d, "pedidos").FirstOrDefault(p => Igual(S(p["IdPedidoOrigem"]), origem)) is { } existente)
                return Recusa($"Pedido de origem [{origem}] já cadastrado no pedido [{I(existente["Numero"])}].");

            var numero = ProximoId(Linhas(d, "pedidos"), "Numero");
            b.Remove("token");
            b["Numero"] = numero;
            b["SitVen"] = "1";
            b["Itens"] = produtos.Count;
            b["ItensFaturados"] = 0;
            // Pendência comercial: item vendido abaixo do preço de tabela do ERP.
            b["Inconsistencias"] = new JsonArray(produtos.Where(i => Dec(i["Preco"]) < Dec(Produto(S(i["Codigo"]))!["PrecoVenda"]))
                .Select(i => (JsonNode)new JsonObject(Opt)
                {
                    ["Codigo"] = "PRECO-" + S(i["Codigo"]), ["Tipo"] = "C", ["DescricaoTipo"] = "Comercial", ["Modulo"] = "VENDA",
                    ["MensagemUsuario"] = $"Produto [{S(i["Codigo"])}] vendido abaixo do preço de tabela.", ["MensagemLiberacao"] = "",
                    ["Autorizado"] = false, ["MotivoObrigatorio"] = false, ["Resposta"] = false, ["Cor"] = "",
                }).ToArray());
            Lista(d, "pedidos").Add(b);
            return Puro(Pendencias(b));
        });
        mu.MapGet("/venda/orcamento/validarsemperguntas", (HttpRequest r) =>
            PedidoErp(QI(r.Query, "Numero")) is { } p ? Puro(Pendencias(p)) : Recusa($"Pedido [{r.Query["Numero"]}] não encontrado."));
        mu.MapPost("/venda/orcamento/liberarpendenciassalvar", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (PedidoErp(I(b["Numero"])) is not { } p) return Recusa($"Pedido [{I(b["Numero"])}] não encontrado.");
            if (S(b["Senha"]) != S(db.UsuarioMu(r.Query["token"])?["SenhaLiberacaoPendencia"])) return Recusa("Senha de liberação de pendências inválida.");
            var liberar = (b["Inconsistencias"] as JsonArray)?.Select(i => S(i?["Codigo"])).ToList() ?? [];
            foreach (var i in Linhas(p, "Inconsistencias").Where(i => liberar.Contains(S(i["Codigo"]))))
                i["Autorizado"] = true;
            return Puro(Pendencias(p));
        });

        mu.MapPost("/venda/orcamento/PedidoECommerce", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            var (oid, numero) = (Plataforma(r, I(b["OidPlataforma"])), S(b["NumeroPedidoIntegrador"]));
            if (string.IsNullOrWhiteSpace(numero)) return Falha("NumeroPedidoIntegrador não informado.");
            if (Controle(oid, numero) != null)
                return Falha($"Controle Integração do Pedido já cadastrado para Número Pedido Integrador [{numero}] e OidPlataforma [{oid}] informados.");
            b["OidPlataforma"] = oid;
            b["DataImportacao"] ??= Agora();
            Lista(d, "controlesPedido").Add(b);
            return Ok(true);
        });
        mu.MapGet("/venda/orcamento/PedidoECommerce", (HttpRequest r) => Ok(Pagina(Filtrar(Linhas(d, "controlesPedido"), r.Query), r.Query)));
        mu.MapGet("/venda/orcamento/ObterPedidoPorReferencia", (HttpRequest r) =>
            string.IsNullOrEmpty(r.Query["NumeroPedidoIntegrador"])
                ? Falha("Informe NumeroPedidoIntegrador.")
                : Ok(Filtrar(Linhas(d, "controlesPedido"), r.Query).FirstOrDefault() is { } c
                    ? Campos(c, "Numero=NumeroPedidoErp", "NumeroPedidoIntegrador")
                    : null));
        mu.MapPost("/venda/orcamento/AtualizarPedidoEcommerce", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            var c = Controle(Plataforma(r, I(b["OidPlataforma"])), S(b["NumeroPedidoIntegrador"]));
            if (c == null) return Falha($"Controle Integração do Pedido [{S(b["NumeroPedidoIntegrador"])}] não encontrado.");
            if (S(b["StatusPedidoIntegrador"]) is { } status)
            {
                c["StatusPedidoIntegrador"] = status;
                c["StatusECommerce"] = status;
            }
            if (S(b["DataEncerramento"]) is { } encerramento) c["DataEncerramento"] = encerramento;
            c["DataAtualizacao"] = Agora();
            return Ok(true);
        });
        mu.MapGet("/venda/orcamento/PedidosNaoEncerrados", (HttpRequest r) => Ok(new JsonArray(
            Filtrar(Linhas(d, "controlesPedido"), r.Query).Where(c => D(c["DataEncerramento"]) == null).Select(c =>
            {
                var p = PedidoErp(I(c["NumeroPedidoErp"]));
                return (JsonNode)new JsonObject
                {
                    ["NumeroPedido"] = I(c["NumeroPedidoErp"]),
                    ["NumeroPedidoECommerce"] = S(c["NumeroPedidoIntegrador"]),
                    ["IdPedidoECommerce"] = S(c["IdPedidoIntegrador"]),
                    ["SitVen"] = S(p?["SitVen"]),
                    ["StatusECommerce"] = S(c["StatusECommerce"]) ?? S(c["StatusPedidoIntegrador"]),
                    ["MarketPlace"] = S(c["MarketPlace"]),
                    ["Itens"] = I(p?["Itens"]),
                    ["ItensFaturados"] = I(p?["ItensFaturados"]),
                };
            }).ToArray())));
        mu.MapGet("/venda/orcamento/ObterPedidosECommerceFaturadosMasNaoEntregues", (HttpRequest r) => Ok(Array(
            Filtrar(Linhas(d, "controlesPedido"), r.Query)
                .Where(c => S(PedidoErp(I(c["NumeroPedidoErp"]))?["SitVen"]) == "2"
                            && Linhas(d, "notas").Any(n => I(n["NumeroPedidoErp"]) == I(c["NumeroPedidoErp"]) && D(n["DataEntregaExpedicao"]) == null))
                .Select(c => Campos(c, "NumeroPedidoErp", "NumeroPedidoIntegrador")))));

        // ---- Notas fiscais e entregas
        IEnumerable<JsonObject> Notas(IQueryCollection q) => Filtrar(Linhas(d, "notas").Select(n =>
        {
            var c = Linhas(d, "controlesPedido").FirstOrDefault(x => I(x["NumeroPedidoErp"]) == I(n["NumeroPedidoErp"]));
            var v = (JsonObject)n.DeepClone();
            v["NumeroOrdem"] = I(n["NumOrd"]);
            v["NumPedErp"] = I(n["NumeroPedidoErp"]);
            v["NumeroPedidoIntegrador"] = S(c?["NumeroPedidoIntegrador"]);
            v["OidPlataforma"] = I(c?["OidPlataforma"]);
            return v;
        }), q);
        mu.MapGet("/fiscal/ObterNotasVendaPedidoECommerce", (HttpRequest r) => Ok(Array(Notas(r.Query))));
        mu.MapGet("/fiscal/ObterNotasEntreguesPedidosECommerce", (HttpRequest r) => Ok(Array(
            Notas(r.Query).Where(n => D(n["DataEntregaExpedicao"]) != null && D(n["DataEntregaControle"]) == null))));
        mu.MapGet("/fiscal/ObterNotasNaoEntreguesPedidosECommerce", (HttpRequest r) => Ok(Array(
            Notas(r.Query).Where(n => D(n["DataEntregaExpedicao"]) == null))));
        mu.MapPost("/fiscal/NotaFiscalECommerce", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            var (oid, pedido, numOrd) = (Plataforma(r, I(b["OidPlataforma"])), I(b["NumeroPedidoErp"]), I(b["NumOrd"]));
            if (Linhas(d, "controlesNota").Any(c => I(c["OidPlataforma"]) == oid && I(c["NumeroPedidoErp"]) == pedido && I(c["NumOrd"]) == numOrd))
                return Falha($"Controle Integração da Nota Fiscal do Pedido já cadastrado para Número Pedido [{pedido}] e Número Ordem [{numOrd}] informados.");
            b["OidPlataforma"] = oid;
            b["DataEnvio"] = Agora();
            Lista(d, "controlesNota").Add(b);
            return Ok(true);
        });
        // Estes dois respondem "true" ou {"Error": "..."} (MURepository.PostDynamic).
        mu.MapPost("/fiscal/AtualizarControleEntregaNotaFiscalPedidoECommerce", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (Nota(I(b["NumOrd"])) is not { } n || I(n["NumeroPedidoErp"]) != I(b["NumeroPedidoErp"]))
                return Results.Json(new JsonObject { ["Error"] = $"Nota fiscal [{I(b["NumOrd"])}] do pedido [{I(b["NumeroPedidoErp"])}] não encontrada." });
            n["DataEntregaControle"] = S(b["DataEntrega"]) ?? Agora();
            return Results.Text("true", "application/json");
        });
        mu.MapPost("/fiscal/confirmarEntregaExpedicao", async (HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (Nota(I(b["NumOrdNotaSaida"])) is not { } n)
                return Results.Json(new JsonObject { ["Error"] = $"Nota fiscal [{I(b["NumOrdNotaSaida"])}] não encontrada." });
            if (D(n["DataEntregaExpedicao"]) != null)
                return Results.Json(new JsonObject { ["Error"] = $"Entrega da nota fiscal [{I(b["NumOrdNotaSaida"])}] já confirmada." });
            n["DataEntregaExpedicao"] = S(b["DataEntrega"]) ?? Agora();
            n["CodTranEntrega"] = S(b["CodigoTransportadora"]);
            if (B(b["AtualizarControleEntregaNotaFiscalECommerce"])) n["DataEntregaControle"] = n["DataEntregaExpedicao"]!.DeepClone();
            return Results.Text("true", "application/json");
        });
    }

    // PedidoRetornoDto / ObterInconsistenciasPedidoDto: pendências ainda não autorizadas do pedido.
    private static JsonObject Pendencias(JsonObject pedido) => new()
    {
        ["DomainData"] = new JsonObject
        {
            ["Numero"] = I(pedido["Numero"]),
            ["Tipo"] = "S",
            ["DescricaoTipo"] = "Pedido gravado",
            ["Inconsistencias"] = Array(Linhas(pedido, "Inconsistencias").Where(i => !B(i["Autorizado"]))),
        },
    };

    public static void MapEnterprise(this WebApplication app, Db db)
    {
        var ent = app.MapGroup("/enterprise/produtosECommerce");
        var d = db.Enterprise;

        JsonObject? Achar(int id, int oid) => Linhas(d, "produtosECommerce").FirstOrDefault(p => I(p["Id"]) == id && (oid == 0 || I(p["OidPlataforma"]) == oid));
        IEnumerable<JsonObject> Variacoes() => Linhas(d, "produtosECommerce").SelectMany(p => Linhas(p, "Variacoes"));
        IResult NaoEncontrado(int id) => Recusa($"Produto e-commerce [{id}] não encontrado.", 404);

        ent.MapGet("/listar", (HttpRequest r) => Puro(Pagina(Filtrar(Linhas(d, "produtosECommerce"), r.Query), r.Query)));
        ent.MapPatch("/{id:int}", async (int id, HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (Achar(id, I(b["OidPlataforma"])) is not { } p) return NaoEncontrado(id);
            foreach (var (campo, valor) in b.Where(c => !Igual(c.Key, "OidPlataforma")).ToList())
                p[campo] = valor?.DeepClone();
            return Puro(p);
        });
        ent.MapPatch("/{id:int}/alterarReferencia", async (int id, HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (Achar(id, I(b["OidPlataforma"])) is not { } p) return NaoEncontrado(id);
            var referencia = S(b["Referencia"]);
            if (string.IsNullOrWhiteSpace(referencia)) return Recusa("Referência não informada.");
            if (Linhas(d, "produtosECommerce").Any(o => o != p && Igual(S(o["Referencia"]), referencia)))
                return Recusa($"Referência [{referencia}] já usada por outro produto e-commerce.");
            p["Referencia"] = referencia;
            if (b["IntegradoSite"] != null) p["IntegradoSite"] = B(b["IntegradoSite"]);
            return Puro(p);
        });
        ent.MapPatch("/{id:int}/converterEmVariacao", async (int id, HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (Achar(id, I(b["OidPlataforma"])) is not { } p) return NaoEncontrado(id);
            if (B(p["PossuiVariacao"])) return Recusa($"Produto e-commerce [{id}] já possui variação.");
            p["PossuiVariacao"] = true;
            Lista(p, "Variacoes").Add(new JsonObject(Opt)
            {
                ["Id"] = ProximoId(Variacoes()), ["CodigoProdutoErp"] = S(p["CodigoProdutoErp"]), ["Codigo"] = I(p["Codigo"]),
                ["Referencia"] = S(p["Referencia"]), ["Nome"] = S(p["Titulo"]), ["Principal"] = true, ["ValorVariacao"] = null,
            });
            return Puro(p);
        });
        ent.MapPost("/{id:int}/variacao", async (int id, HttpRequest r) =>
        {
            var b = await Corpo(r);
            if (Achar(id, I(b["OidPlataforma"])) is not { } p) return NaoEncontrado(id);
            var referencia = S(b["Referencia"]);
            if (!B(p["PossuiVariacao"])) return Recusa($"Produto e-commerce [{id}] não possui variação: converta-o antes.");
            if (string.IsNullOrWhiteSpace(referencia)) return Recusa("Referência não informada.");
            if (Variacoes().Any(v => Igual(S(v["Referencia"]), referencia))) return Recusa($"Referência [{referencia}] já cadastrada.");
            var variacao = new JsonObject(Opt)
            {
                ["Id"] = ProximoId(Variacoes()), ["CodigoProdutoErp"] = S(b["CodigoProduto"]), ["Codigo"] = I(b["CodigoProdutoECommerce"]),
                ["Referencia"] = referencia, ["Nome"] = S(p["Titulo"]), ["Principal"] = false, ["ValorVariacao"] = null,
            };
            Lista(p, "Variacoes").Add(variacao);
            var sku = (JsonObject)b.DeepClone(); // SkuProdutoECommerceOutputDto
            sku["Id"] = variacao["Id"]!.DeepClone();
            sku["Codigo"] = variacao["Codigo"]!.DeepClone();
            sku["Nome"] = S(p["Titulo"]);
            sku["ProdutoECommerceId"] = id;
            sku["PlataformaECommerceOid"] = I(p["OidPlataforma"]);
            return Puro(sku);
        });
        ent.MapDelete("/{id:int}/variacao/{idVariacao:int}", (int id, int idVariacao) =>
        {
            if (Achar(id, 0) is not { } p) return NaoEncontrado(id);
            if (Linhas(p, "Variacoes").FirstOrDefault(v => I(v["Id"]) == idVariacao) is not { } v)
                return Recusa($"Variação [{idVariacao}] do produto e-commerce [{id}] não encontrada.", 404);
            Lista(p, "Variacoes").Remove(v);
            return Puro(new JsonObject { ["Excluido"] = true });
        });
    }
}
