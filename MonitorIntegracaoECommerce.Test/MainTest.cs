/*
 * Tests the monitor's startup pieces: rejecting a config without OidIntegradorIderis, the MU API
 * version check, creating and completing the monitor XML, and giving up on a corrupted one. The
 * startup test copies the running config without that key to a temporary file and starts a
 * separate AppDomain that uses it. It then runs the startup there and reads the outcome back
 * through domain data. The XML tests back up the real file before changing it and restore or
 * delete it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using MonitorIntegracaoECommerce.Application;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Configuration;
using MonitorIntegracaoECommerce.Helpers;
using Serilog;
using Xunit;

namespace MonitorIntegracaoECommerce.Test
{
    // Os testes dos jobs e da partida mudam o estado do stub, o XML do monitor e o App.config em memória:
    // rodam um de cada vez, depois das coleções paralelas.
    [CollectionDefinition(Nome, DisableParallelization = true)]
    public class JobsContraOStub
    {
        /// <summary>
        /// Collection name that the jobs test classes put in their Collection attribute; the
        /// CollectionDefinition on this class disables parallel runs for that collection.
        /// </summary>
        public const string Nome = "Jobs contra o stub";
    }

    [Collection(JobsContraOStub.Nome)]
    public class MainTest
    {
        [Fact]
        public void StartUpSemOidIntegradorIderis()
        {
            // Arrange: o App.config sem OidIntegradorIderis, num domínio de aplicação só para esta partida
            var configuracao = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            // Single throws unless the running config has exactly one OidIntegradorIderis entry,
            // so the test can't pass on a config that already lacked it.
            configuracao.Descendants("add").Single(a => (string)a.Attribute("key") == "OidIntegradorIderis").Remove();
            // A new GUID per run keeps concurrent or leftover files from clashing; the N format
            // drops the hyphens.
            var caminhoConfiguracao = Path.Combine(Path.GetTempPath(), $"MonitorSemOidIntegradorIderis-{Guid.NewGuid():N}.config");
            configuracao.Save(caminhoConfiguracao);

            // A separate domain is needed because app settings come from the domain's config file,
            // and the test's own domain keeps reading the untouched one.
            var dominio = AppDomain.CreateDomain("SemOidIntegradorIderis", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = caminhoConfiguracao
            });

            try
            {
                // Act
                dominio.DoCallBack(IniciarMonitor);

                // Assert
                Assert.Equal("Parâmetro 'OidIntegradorIderis' de inicialização do monitor não definido. O monitor não poderá ser iniciado.",
                    dominio.GetData("erro"));
            }
            finally
            {
                // The domain is unloaded and the temporary file deleted even when the callback or
                // the assertion fails.
                AppDomain.Unload(dominio);
                File.Delete(caminhoConfiguracao);
            }
        }

        /// <summary>
        /// Static so it can be passed to DoCallBack without a target object crossing domains; it
        /// builds its own provider because it runs inside the other domain, which reads the trimmed
        /// config.
        /// </summary>
        private static void IniciarMonitor()
        {
            var services = new ServiceCollection();
            DependencyInjectionConfig.ResolveDependencies(services);
            var provider = services.BuildServiceProvider();

            var main = new Main(false, false, false, false, false, false, false, false, false, false,
                provider.GetRequiredService<ICategoriaService>(),
                provider.GetRequiredService<IDepartamentoService>(),
                provider.GetRequiredService<IMarcaService>(),
                provider.GetRequiredService<IProdutoService>(),
                provider.GetRequiredService<IEstoqueService>(),
                provider.GetRequiredService<IPedidoService>(),
                provider.GetRequiredService<IEntregasErpService>(),
                provider.GetRequiredService<IEntregasIntegradorService>(),
                provider.GetRequiredService<ISituacaoPedidoService>(),
                provider.GetRequiredService<IParametrizacaoService>(),
                provider.GetRequiredService<ILogger>(),
                provider.GetRequiredService<IVerificarVersaoApiService>());

            try
            {
                // StartUp is expected to throw; if it returns instead, a message that can't match
                // the expected text is stored and the monitor is shut down.
                main.StartUp();
                AppDomain.CurrentDomain.SetData("erro", "StartUp não recusou a partida.");
                main.ShutDown();
            }
            catch (Exception ex)
            {
                // The message is stored as domain data under "erro", where the test reads it with
                // GetData.
                AppDomain.CurrentDomain.SetData("erro", ex.Message);
            }
        }

        [Fact]
        public void VerificarVersaoApi()
        {
            // Arrange: o stub responde a versão 5.17.4 (stubs/seed.json, mu.versao)
            var services = new ServiceCollection();
            DependencyInjectionConfig.ResolveDependencies(services);
            var provider = services.BuildServiceProvider();

            var verificarVersaoApiService = provider.GetRequiredService<IVerificarVersaoApiService>();
            var logger = provider.GetRequiredService<ILogger>();

            // Act / Assert: a versão mínima do monitor é aceita; uma maior que a da API recusa a partida
            verificarVersaoApiService.Executar(logger, "5.17.4");

            // 5.17.10 must count as higher than 5.17.4, which only holds when the parts are
            // compared as numbers; as text, "10" sorts before "4". Assert.Throws also requires the
            // exact Exception type, not a subclass.
            var erro = Assert.Throws<Exception>(() => verificarVersaoApiService.Executar(logger, "5.17.10"));
            Assert.Equal("Não foi possível inicializar o Monitor Integração e-Commerce: A versão atual da API MU (5.17.4) é inferior a versão mínima aceita pelo monitor (5.17.10).", erro.Message);
        }

        [Fact]
        public void CheckXmlMonitorIntegracaoECommerce()
        {
            // Arrange
            var services = new ServiceCollection();
            DependencyInjectionConfig.ResolveDependencies(services);
            // The XML helper is static and gets its logger here, before Check is called.
            XmlMonitorIntegracaoECommerce.SetLogger(services.BuildServiceProvider().GetRequiredService<ILogger>());

            var caminho = XmlMonitorIntegracaoECommerce.CarregarCaminhoXML();
            // The current content is kept, or null when there is no file, so the finally block can
            // put things back as they were.
            var original = File.Exists(caminho) ? File.ReadAllText(caminho) : null;
            var integracoes = new[]
            {
                "Categoria[Ideris]", "Departamento[Ideris]", "EntregasConfirmadasExpedicao[Ideris]", "EntregasConfirmadasIntegrador[Ideris]",
                "Estoque[Ideris]", "Marca[Ideris]", "Pedido[Ideris]", "Produto[Ideris]", "SituacaoPedido[Ideris]"
            };

            try
            {
                // Act: sem o arquivo
                if (original != null) File.Delete(caminho);
                XmlMonitorIntegracaoECommerce.Check();

                // Assert: criado com as nove integrações desabilitadas, no tempo padrão do App.config
                var criadas = XElement.Load(caminho).Elements("Integracao").ToList();
                // Names are sorted ordinally before the comparison, and the expected array is
                // already in that order, so the check ignores the element order in the file.
                Assert.Equal(integracoes, criadas.Select(i => i.Attribute("Nome").Value).OrderBy(n => n, StringComparer.Ordinal));
                Assert.All(criadas, i =>
                {
                    Assert.Equal("0", i.Attribute("Habilitado").Value);
                    Assert.Equal("60000", i.Attribute("Tempo").Value);
                    Assert.Equal("", i.Attribute("UltimaExecucao").Value);
                    Assert.Equal("", i.Attribute("UltimaExecucaoComSucesso").Value);
                    Assert.Equal("", i.Attribute("UUID").Value);
                });

                // Act: arquivo editado à mão, com só uma integração, habilitada, sem os campos de execução
                File.WriteAllText(caminho, "<MonitorIntegracaoECommerce><Integracao Nome=\"Estoque[Ideris]\" Habilitado=\"1\" Tempo=\"1000\" /></MonitorIntegracaoECommerce>");
                // Check must complete the file rather than rewrite it: the eight missing entries
                // are added and the existing one keeps its values.
                XmlMonitorIntegracaoECommerce.Check();

                // Assert: completado, mantendo o que a pessoa configurou
                var completadas = XElement.Load(caminho).Elements("Integracao").ToDictionary(i => i.Attribute("Nome").Value);
                Assert.Equal(integracoes, completadas.Keys.OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal("1", completadas["Estoque[Ideris]"].Attribute("Habilitado").Value);
                Assert.Equal("1000", completadas["Estoque[Ideris]"].Attribute("Tempo").Value);
                // The missing UUID attribute is added, empty, to the hand-written entry.
                Assert.Equal("", completadas["Estoque[Ideris]"].Attribute("UUID").Value);
                Assert.Equal("0", completadas["Categoria[Ideris]"].Attribute("Habilitado").Value);
            }
            finally
            {
                if (original != null) File.WriteAllText(caminho, original);
                else File.Delete(caminho);
            }
        }

        [Fact]
        public void XmlMonitorIntegracaoECommerceCorrompido()
        {
            // Arrange: o arquivo XML vazio (corrompido)
            var services = new ServiceCollection();
            DependencyInjectionConfig.ResolveDependencies(services);
            XmlMonitorIntegracaoECommerce.SetLogger(services.BuildServiceProvider().GetRequiredService<ILogger>());

            var caminho = XmlMonitorIntegracaoECommerce.CarregarCaminhoXML();
            // Check runs first so the file exists and ReadAllText can back it up.
            XmlMonitorIntegracaoECommerce.Check();
            var original = File.ReadAllText(caminho);

            try
            {
                File.WriteAllText(caminho, "");

                // Act / Assert: leitura e gravação desistem depois das tentativas, com erro, em vez de repetir para sempre
                var leituraEGravacao = Task.Run(() =>
                {
                    Assert.ThrowsAny<Exception>(() => XmlMonitorIntegracaoECommerce.GetLastExecution("Estoque[Ideris]"));
                    Assert.ThrowsAny<Exception>(() => XmlMonitorIntegracaoECommerce.UpdateLastExecution("Estoque[Ideris]", DateTime.Now));
                });
                // The bounded wait turns endless retries into a failed test instead of a hung run;
                // an assertion failure inside the task also surfaces through this wait.
                Assert.True(leituraEGravacao.Wait(TimeSpan.FromSeconds(60)), "A leitura do XML corrompido não terminou.");
                leituraEGravacao.Wait();
            }
            finally
            {
                // Restores the content saved before the file was emptied.
                File.WriteAllText(caminho, original);
            }
        }
    }
}
