/*
 * Runs a polling loop that starts each enabled integration on its own thread when the XML monitor
 * state says it is due, and records each completion back into that state. Services raise
 * OnFinalizar when a run ends; the handlers only enqueue a GravacaoXmlInput. The loop thread
 * drains that queue at the top of each cycle, so this class's writes through
 * XmlMonitorIntegracaoECommerce all happen on the loop thread. A fresh Guid written per completion
 * is what lets ExecutarThreadService start the next run of that integration. PararThreadsMonitor
 * sets a flag the loop checks each cycle, after which Executar waits for the workers it started
 * and disposes its log.
 */
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Helpers;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Threading;

namespace MonitorIntegracaoECommerce.ThreadManager
{
    public class GerenciadorThreads
    {
        /// <summary>
        /// Completed runs waiting to be recorded. It is created anew in Executar before
        /// ConfigurarThreads subscribes any handler that adds to it.
        /// </summary>
        private BlockingCollection<GravacaoXmlInput> FilaGravacoesXML { get; set; }
        /// <summary>
        /// Private file logger, separate from the static Serilog logger; it is usable only between
        /// ConfigurarLog and the Dispose at the end of Executar.
        /// </summary>
        private Logger _log;
        /// <summary>
        /// Set by PararThreadsMonitor or the order handler, and read once per loop cycle.
        /// </summary>
        private bool pararThreads = false;

        /// <summary>
        /// Only requests a stop. Executar notices it at its next cycle, within about 500 ms plus
        /// the queue drain, and then waits for running service calls, which are not interrupted.
        /// </summary>
        public void PararThreadsMonitor()
        {
            this.pararThreads = true;
        }

        private void ConfigurarLog()
        {
            // Day, month and year are joined by underscores, e.g. dd_MM_yyyy, so the file name
            // holds no slashes. The name is fixed when Executar starts and does not change while
            // the loop runs.
            var strDate = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");

            // fileSizeLimitBytes is 1073741824, i.e. 1024 cubed bytes (1 GiB). When that size is
            // reached, rollOnFileSizeLimit makes Serilog continue in a new file instead of
            // stopping writes.
            this._log = new LoggerConfiguration().WriteTo.File($"{ConfigurationManager.AppSettings["logsPath"]}/LogGerenciadorThreads/{strDate}.log",
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                fileSizeLimitBytes: 1073741824,
                rollOnFileSizeLimit: true)
               .CreateLogger();
        }

        public void Executar(GerenciadorThreadsInput input)
        {
            ThreadMonitor threadBuscarCategorias = null,
                threadBuscarDepartamentos = null,
                threadBuscarMarcas = null,
                threadBuscarProdutos = null,
                threadEstoque = null,
                threadEntregasConfirmadasExpedicao = null,
                threadEntregasConfirmadasIntegrador = null,
                threadPedidos = null,
                threadSituacaoPedidos = null;

            // The queue and the log must exist before ConfigurarThreads, which logs and subscribes
            // handlers that add to this queue.
            this.FilaGravacoesXML = new BlockingCollection<GravacaoXmlInput>();
            this.ConfigurarLog();

            this.ConfigurarThreads(input);

            while (true)
            {
                // Recording completions first means a run that finished during the last cycle has
                // its new uuid and last-execution time written before the checks below decide
                // whether to start it again.
                this.ProcessarFilaGravacoesXML();

                // The flag is checked after draining, so completions already queued are still
                // written on the final cycle.
                if (pararThreads)
                {
                    break;
                }

                // Each assignment keeps the monitor returned, so a running thread is remembered
                // across cycles. A disabled integration stays null and is skipped by the joins
                // after the loop.
                threadBuscarCategorias = input.ExecutarCategoriaService ? this.ExecutarThreadService(
                    () => { input.CategoriaService.BuscarCategorias(); },
                    threadBuscarCategorias,
                    TipoIntegracao.Categoria
                ) : null;

                threadBuscarDepartamentos = input.ExecutarDepartamentoService ? this.ExecutarThreadService(
                    () => { input.DepartamentoService.BuscarDepartamentos(); },
                    threadBuscarDepartamentos,
                    TipoIntegracao.Departamento
                ) : null;

                threadBuscarMarcas = input.ExecutarMarcaService ? this.ExecutarThreadService(
                    () => { input.MarcaService.BuscarMarcas(); },
                    threadBuscarMarcas,
                    TipoIntegracao.Marca
                ) : null;

                threadBuscarProdutos = input.ExecutarProdutoService ? this.ExecutarThreadService(
                    () => { input.ProdutoService.BuscarProdutosErpParaECommerce(); },
                    threadBuscarProdutos,
                    TipoIntegracao.Produto
                ) : null;

                threadEstoque = input.ExecutarEstoqueService ? this.ExecutarThreadService(
                    () => { input.EstoqueService.SincronizaEstoqueErpParaECommerce(); },
                    threadEstoque,
                    TipoIntegracao.Estoque
                ) : null;

                threadEntregasConfirmadasExpedicao = input.ExecutarEntregasErpService ? this.ExecutarThreadService(
                    () => { input.EntregasErpService.IntegrarEntregasErpParaIntegrador(); },
                    threadEntregasConfirmadasExpedicao,
                    TipoIntegracao.EntregasConfirmadasExpedicao
                ) : null;

                threadEntregasConfirmadasIntegrador = input.ExecutarEntregasIntegradorService ? this.ExecutarThreadService(
                    () => { input.EntregasIntegradorService.IntegrarEntregasIntegradorParaErp(); },
                    threadEntregasConfirmadasIntegrador,
                    TipoIntegracao.EntregasConfirmadasIntegrador
                ) : null;

                threadPedidos = input.ExecutarPedidoService ? this.ExecutarThreadService(
                    () => { input.PedidoService.IntegrarPedidos(); },
                    threadPedidos,
                    TipoIntegracao.Pedido
                ) : null;

                threadSituacaoPedidos = input.ExecutarSituacaoPedidoService ? this.ExecutarThreadService(
                    () => { input.SituacaoPedidoService.IntegrarSituacaoPedidos(); },
                    threadSituacaoPedidos,
                    TipoIntegracao.SituacaoPedido
                ) : null;

                // Polling period: an integration starts at most about half a second after it
                // becomes due, plus the time taken by the drain and checks.
                Thread.Sleep(500);
            }

            // A null monitor counts as Unstarted and is skipped. Every monitor built by
            // ExecutarThreadService is started before being returned, so each kept thread is
            // joined; Join on one that already ended returns at once.
            if ((threadBuscarCategorias?.Thread.ThreadState ?? ThreadState.Unstarted) != ThreadState.Unstarted)
            {
                _log.Information("[Thread Join in] - threadBuscarCategorias");
                threadBuscarCategorias.Thread.Join();
                _log.Information("[Thread Join out] - threadBuscarCategorias");
            }

            if ((threadBuscarDepartamentos?.Thread.ThreadState ?? ThreadState.Unstarted) != ThreadState.Unstarted)
            {
                _log.Information("[Thread Join in] - threadBuscarDepartamentos");
                threadBuscarDepartamentos.Thread.Join();
                _log.Information("[Thread Join out] - threadBuscarDepartamentos");
            }

            if ((threadBuscarMarcas?.Thread.ThreadState ?? ThreadState.Unstarted) != ThreadState.Unstarted)
            {
                _log.Information("[Thread Join in] - threadBuscarMarcas");
                threadBuscarMarcas.Thread.Join();
                _log.Information("[Thread Join out] - threadBuscarMarcas");
            }

            if ((threadBuscarProdutos?.Thread.ThreadState ?? ThreadState.Unstarted) != ThreadState.Unstarted)
            {
                _log.Information("[Thread Join in] - threadBuscarProdutos");
                threadBuscarProdutos.Thread.Join();
                _log.Information("[Thread Join out] - threadBuscarProdutos");
            }

            if ((threadEstoque?.Thread.ThreadState ?? ThreadState.Unstarted) != ThreadState.Unstarted)
            {
                _log.Information("[Thread Join in] - threadEstoque");
                threadEstoque.Thread.Join();
                _log.Information("[Thread Join out] - threadEstoque");
            }

            if ((threadEntregasConfirmadasExpedicao?.Thread.ThreadState ?? ThreadState.Unstarted) != ThreadState.Unstarted)
            {
                _log.Information("[Thread Join in] - threadEntregasConfirmadasExpedicao");
                threadEntregasConfirmadasExpedicao.Thread.Join();
                _log.Information("[Thread Join out] - threadEntregasConfirmadasExpedicao");
            }

            if ((threadEntregasConfirmadasIntegrador?.Thread.ThreadState ?? ThreadState.Unstarted) != ThreadState.Unstarted)
            {
                _log.Information("[Thread Join in] - threadEntregasConfirmadasIntegrador");
                threadEntregasConfirmadasIntegrador.Thread.Join();
                _log.Information("[Thread Join out] - threadEntregasConfirmadasIntegrador");
            }

            if ((threadPedidos?.Thread.ThreadState ?? ThreadState.Unstarted) != ThreadState.Unstarted)
            {
                _log.Information("[Thread Join in] - threadPedidos");
                threadPedidos.Thread.Join();
                _log.Information("[Thread Join out] - threadPedidos");
            }

            if ((threadSituacaoPedidos?.Thread.ThreadState ?? ThreadState.Unstarted) != ThreadState.Unstarted)
            {
                _log.Information("[Thread Join in] - threadSituacaoPedidos");
                threadSituacaoPedidos.Thread.Join();
                _log.Information("[Thread Join out] - threadSituacaoPedidos");
            }

            // Disposing flushes and closes the log file, so _log must not be used again until
            // ConfigurarLog runs.
            _log.Dispose();
        }

        /// <summary>
        /// Returns either the monitor passed in, unchanged, or a new one whose thread is already
        /// running. A new thread starts only when all of these hold: the XML state says the key is
        /// to be executed, its interval has elapsed, the previous thread is absent or finished, and
        /// the previous monitor's Guid differs from the uuid read for the key. On the first call
        /// the monitor is null, so its Guid is null and differs. After a run, the handler queues a
        /// new Guid that ProcessarFilaGravacoesXML stores with UpdateUuid.
        /// </summary>
        private ThreadMonitor ExecutarThreadService(Action funcaoServico, ThreadMonitor threadMonitor, TipoIntegracao tipoIntegracao)
        {
            // The platform is always Ideris here; for example, TipoIntegracao.Pedido gives the key
            // "Pedido[Ideris]", the same format as GetTipoIntegracaoPlataforma.
            var key = $"{tipoIntegracao}[{PlataformaIntegradorECommerce.Ideris}]";
            // Read before the checks so it can be compared with the previous monitor's Guid below.
            var uuid = XmlMonitorIntegracaoECommerce.GetUuid(key);

            _log.Information($"[Iniciando Thread] - {key}");

            // The && short-circuits, so the interval is not read when the key is not to be
            // executed.
            if (XmlMonitorIntegracaoECommerce.IsToBeExecuted(key) && VerificarIntervaloExecucao(tipoIntegracao, PlataformaIntegradorECommerce.Ideris))
            {
                // IsAlive != true is also true when there is no monitor or no thread, so a null
                // monitor passes this check.
                if (threadMonitor?.Thread?.IsAlive != true)
                {
                    if (threadMonitor?.Guid != uuid)
                    {
                        threadMonitor = new ThreadMonitor
                        {
                            Thread = new Thread(() => funcaoServico()),
                            Guid = uuid,
                            TipoIntegracao = tipoIntegracao,
                            Plataforma = PlataformaIntegradorECommerce.Ideris
                        };

                        // The monitor returned to Executar holds this thread for the next cycle's
                        // liveness check and for the final joins.
                        threadMonitor.Thread.Start();

                        _log.Information($"[Thread Iniciada] - {key}");
                    }
                }
            }

            return threadMonitor;
        }

        /// <summary>
        /// Subscribes only the enabled services, so completions of disabled ones are never queued.
        /// The handlers do nothing but add to the BlockingCollection, which supports adds from
        /// other threads while the loop takes from it.
        /// </summary>
        private void ConfigurarThreads(GerenciadorThreadsInput input)
        {
            if (input.ExecutarCategoriaService)
            {
                input.CategoriaService.OnFinalizar += CategoriaService_OnFinalizar;
                _log.Information($"[InscreverEventos] - CategoriaService[{PlataformaIntegradorECommerce.Ideris}]");
            }

            if (input.ExecutarDepartamentoService)
            {
                input.DepartamentoService.OnFinalizar += DepartamentoService_OnFinalizar;
                _log.Information($"[InscreverEventos] - DepartamentoService[{PlataformaIntegradorECommerce.Ideris}]");
            }

            if (input.ExecutarMarcaService)
            {
                input.MarcaService.OnFinalizar += MarcaService_OnFinalizar;
                _log.Information($"[InscreverEventos] - MarcaService[{PlataformaIntegradorECommerce.Ideris}]");
            }

            if (input.ExecutarProdutoService)
            {
                input.ProdutoService.OnFinalizar += ProdutoService_OnFinalizar;
                _log.Information($"[InscreverEventos] - ProdutoService[{PlataformaIntegradorECommerce.Ideris}]");
            }

            if (input.ExecutarEstoqueService)
            {
                input.EstoqueService.OnFinalizar += EstoqueService_OnFinalizar;
                _log.Information($"[InscreverEventos] - EstoqueService[{PlataformaIntegradorECommerce.Ideris}]");
            }

            if (input.ExecutarEntregasErpService)
            {
                input.EntregasErpService.OnFinalizar += EntregasErpService_OnFinalizar;
                _log.Information($"[InscreverEventos] - EntregasErpService[{PlataformaIntegradorECommerce.Ideris}]");
            }

            if (input.ExecutarEntregasIntegradorService)
            {
                input.EntregasIntegradorService.OnFinalizar += EntregasIntegradorService_OnFinalizar;
                _log.Information($"[InscreverEventos] - EntregasIntegradorService[{PlataformaIntegradorECommerce.Ideris}]");
            }

            if (input.ExecutarPedidoService)
            {
                input.PedidoService.OnFinalizar += PedidoService_OnFinalizar;
                _log.Information($"[InscreverEventos] - PedidoService[{PlataformaIntegradorECommerce.Ideris}]");
            }

            if (input.ExecutarSituacaoPedidoService)
            {
                input.SituacaoPedidoService.OnFinalizar += SituacaoPedidoService_OnFinalizar;
                _log.Information($"[InscreverEventos] - SituacaoPedidoService[{PlataformaIntegradorECommerce.Ideris}]");
            }
        }

        /// <summary>
        /// Like every handler except the Produto one, it passes false and the current time.
        /// AdicionarFilaGravacaoXML stores that time, but ProcessarFilaGravacoesXML skips the
        /// success update when the flag is false.
        /// </summary>
        private void SituacaoPedidoService_OnFinalizar(PlataformaIntegradorECommerce plataforma)
        {
            AdicionarFilaGravacaoXML(TipoIntegracao.SituacaoPedido, plataforma, false, DateTime.Now);
        }

        private void PedidoService_OnFinalizar(PlataformaIntegradorECommerce plataforma)
        {
            AdicionarFilaGravacaoXML(TipoIntegracao.Pedido, plataforma, false, DateTime.Now);

            // When the TesteImportacaoNumeroPedidoIderis setting is non-empty, the first finished
            // order run stops the loop.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["TesteImportacaoNumeroPedidoIderis"]))
                pararThreads = true;
        }

        private void EntregasIntegradorService_OnFinalizar(PlataformaIntegradorECommerce plataforma)
        {
            AdicionarFilaGravacaoXML(TipoIntegracao.EntregasConfirmadasIntegrador, plataforma, false, DateTime.Now);
        }

        private void EntregasErpService_OnFinalizar(PlataformaIntegradorECommerce plataforma)
        {
            AdicionarFilaGravacaoXML(TipoIntegracao.EntregasConfirmadasExpedicao, plataforma, false, DateTime.Now);
        }

        private void EstoqueService_OnFinalizar(PlataformaIntegradorECommerce plataforma)
        {
            AdicionarFilaGravacaoXML(TipoIntegracao.Estoque, plataforma, false, DateTime.Now);
        }

        /// <summary>
        /// The only handler that receives a success flag and date from its service. When sucesso is
        /// true, data is written as Produto's last successful execution.
        /// </summary>
        private void ProdutoService_OnFinalizar(PlataformaIntegradorECommerce plataforma, bool sucesso, DateTime data)
        {
            AdicionarFilaGravacaoXML(TipoIntegracao.Produto, plataforma, sucesso, data);
        }

        private void MarcaService_OnFinalizar(PlataformaIntegradorECommerce plataforma)
        {
            AdicionarFilaGravacaoXML(TipoIntegracao.Marca, plataforma, false, DateTime.Now);
        }

        private void DepartamentoService_OnFinalizar(PlataformaIntegradorECommerce plataforma)
        {
            AdicionarFilaGravacaoXML(TipoIntegracao.Departamento, plataforma, false, DateTime.Now);
        }

        private void CategoriaService_OnFinalizar(PlataformaIntegradorECommerce plataforma)
        {
            AdicionarFilaGravacaoXML(TipoIntegracao.Categoria, plataforma, false, DateTime.Now);
        }

        /// <summary>
        /// Each item carries a new Guid, so every completion changes the uuid stored for its key,
        /// even when two completions share the same type and platform.
        /// </summary>
        private void AdicionarFilaGravacaoXML(TipoIntegracao tipoIntegracao, PlataformaIntegradorECommerce plataforma, bool atualizarExecucaoComSucesso, DateTime dataExecucaoComSucesso)
        {
            this.FilaGravacoesXML.Add(new GravacaoXmlInput
            {
                TipoIntegracao = tipoIntegracao,
                Plataforma = plataforma,
                Guid = Guid.NewGuid(),
                AtualizarExecucaoComSucesso = atualizarExecucaoComSucesso,
                DataExecucaoComSucesso = dataExecucaoComSucesso
            });

            _log.Information($"[FilaGravacoesXML - Adicionado] - {tipoIntegracao}[{plataforma}]");
        }

        /// <summary>
        /// Takes items until the queue is empty. Since this loop is the only consumer, Take does
        /// not block after Count &gt; 0, and items added while draining are taken in the same call.
        /// </summary>
        private void ProcessarFilaGravacoesXML()
        {
            while (this.FilaGravacoesXML.Count > 0)
            {
                var itemFilaGravacaoXML = this.FilaGravacoesXML.Take();

                // Only the Produto handler can set this; the success date is written before the
                // uuid and the last execution.
                if (itemFilaGravacaoXML.AtualizarExecucaoComSucesso)
                {
                    XmlMonitorIntegracaoECommerce.UpdateLastSuccessfulExecution(itemFilaGravacaoXML.GetTipoIntegracaoPlataforma(), itemFilaGravacaoXML.DataExecucaoComSucesso);
                    _log.Information($"[UpdateLastSuccessfulExecution] - {itemFilaGravacaoXML.GetTipoIntegracaoPlataforma()}: {itemFilaGravacaoXML.DataExecucaoComSucesso}");
                }

                // Writing the new Guid is what lets ExecutarThreadService start this integration
                // again.
                XmlMonitorIntegracaoECommerce.UpdateUuid(itemFilaGravacaoXML.GetTipoIntegracaoPlataforma(), itemFilaGravacaoXML.Guid);
                _log.Information($"[UpdateUuid] - {itemFilaGravacaoXML.GetTipoIntegracaoPlataforma()}: {itemFilaGravacaoXML.Guid}");

                // The last execution recorded is the time the item is processed, not when the run
                // finished, so VerificarIntervaloExecucao counts the interval from here.
                XmlMonitorIntegracaoECommerce.UpdateLastExecution(itemFilaGravacaoXML.GetTipoIntegracaoPlataforma(), DateTime.Now);
                _log.Information($"[UpdateLastExecution] - {itemFilaGravacaoXML.GetTipoIntegracaoPlataforma()}: {DateTime.Now}");
            }
        }
        
        /// <summary>
        /// True when the configured interval has passed since the last recorded execution. For
        /// example, a last execution at 10:00:00 with 60000 ms gives false until after 10:01:00;
        /// with an interval of 0 the key is due as soon as the clock passes the last execution.
        /// </summary>
        private bool VerificarIntervaloExecucao(TipoIntegracao tipoIntegracao, PlataformaIntegradorECommerce plataforma)
        {
            var key = $"{tipoIntegracao}[{plataforma}]";

            var intervalo = XmlMonitorIntegracaoECommerce.GetMilliseconds(key);
            var lastExecutionTime = XmlMonitorIntegracaoECommerce.GetLastExecution(key);

            return DateTime.Now > lastExecutionTime.AddMilliseconds(intervalo);
        }
    }
}
