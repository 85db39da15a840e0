/*
 * Loads the Ideris platform configuration, a fixed set of e-commerce parameters and the Ideris
 * order status list, and caches them in static fields that every instance shares.
 * GerarDicionarioDeParametros must run before ObterParametrizacao. It first fetches the platform
 * configuration, whose OidFilial every parameter lookup needs. It then reads the parameters in
 * groups and rejects status parameters whose values clash. A lookup that fails is written to the
 * error log and MuLogErroSite, then thrown. The dictionary-building loop catches it and stores
 * null for that key instead. The status list is read from Ideris in steps of _limitePagina.
 */
using AutoMapper;
using MonitorIntegracaoECommerce.Business.Interfaces;
using MonitorIntegracaoECommerce.Enums;
using MonitorIntegracaoECommerce.Helpers;
using MonitorIntegracaoECommerce.Infrastructure.Ideris;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;
using MonitorIntegracaoECommerce.Infrastructure.MU;
using MonitorIntegracaoECommerce.Infrastructure.MU.DTO;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Business.Services
{
    /// <summary>
    /// Each instance opens its own file logger, but the cached data lives in static fields, so a
    /// rebuild by one instance replaces what all the others read.
    /// </summary>
    public class ParametrizacaoService : BaseService, IParametrizacaoService
    {
        /// <summary>
        /// These names are both the NomeInternoParametro sent to MU and the keys of
        /// _dicionarioParametros, so one string links the remote lookup to the local cache.
        /// </summary>
        public const string STATUS_PEDIDO_IMPORTAR = "STATUS_PEDIDO_IMPORTAR";
        public const string NOVO_STATUS_PEDIDO_IMPORTADO = "NOVO_STATUS_PEDIDO_IMPORTADO";
        public const string LIBERAR_PENDENCIA_COMERCIAL = "LIBERAR_PENDENCIA_COMERCIAL";
        public const string DIAS_GERAR_PREVISAO_ENTREGA = "DIAS_GERAR_PREVISAO_ENTREGA";
        public const string CADASTRAR_CLIENTES_COM_LETRAS_MAIUSCULAS = "CADASTRAR_CLIENTES_COM_LETRAS_MAIUSCULAS";
        public const string STATUS_PEDIDO_CANCELADO = "STATUS_PEDIDO_CANCELADO";
        public const string STATUS_PEDIDO_FATURADO = "STATUS_PEDIDO_FATURADO";
        public const string STATUS_PEDIDO_ENTREGUE = "STATUS_PEDIDO_ENTREGUE";

        /// <summary>
        /// GerarDicionarioDeParametros replaces this with a new dictionary on each run. Until the
        /// first run it is null, and ObterParametrizacao depends on it.
        /// </summary>
        private static Dictionary<string, ParametrizacoesECommerceDto> _dicionarioParametros;
        private static List<StatusPedidoIderisDto> _listaStatusIderis;
        /// <summary>
        /// Two methods set this: CarregarConfiguracoesPlataformaIntegracaoIderis, and
        /// ObterConfiguracaoPlataformaIderis when it has to refresh. Its OidFilial scopes every
        /// parameter lookup.
        /// </summary>
        public static PlataformaECommerceDto _configuracoesPlataformaIderis;
        /// <summary>
        /// This is the step by which BuscarListaStatusIntegrador advances the value it sends to
        /// Ideris and compares with the reported Total.
        /// </summary>
        private readonly int _limitePagina = 50;
        private Logger _logParametros;
        public ParametrizacaoService(IMapper mapper, IMURepository muRepository, IIderisRepository iderisRepository) : base(mapper, muRepository, iderisRepository)
        {
            ConfigurarLog();
        }

        private void ConfigurarLog()
        {
            // Slashes are replaced by underscores so the day_month_year value can go into a file
            // name, which gives one log file per day.
            string dataInicioExecucao = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");

            // shared: true lets several loggers, one per service instance, write to the same daily
            // file. The size limit is 1073741824 bytes (1024^3, 1 GiB), and Serilog keeps only the
            // 31 most recent files.
            _logParametros = new LoggerConfiguration()
                   .WriteTo.File(
                        TextHelper.ObterCaminhoLogs() + "LogParams_" + dataInicioExecucao + ".txt",
                        LogEventLevel.Verbose,
                        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                        fileSizeLimitBytes: 1073741824,
                        shared: true,
                        retainedFileCountLimit: 31
                   )
                   .CreateLogger();

            // The same logger is passed to the base class, so the base's logging helpers used in
            // BuscarListaStatusIntegrador write to this file too.
            SetLogger(_logParametros);
        }


        /// <summary>
        /// Nothing is caught here, so a failed platform lookup propagates out of
        /// GerarDicionarioDeParametros before the dictionary is reset.
        /// </summary>
        private void CarregarConfiguracoesPlataformaIntegracaoIderis()
        {
            _logParametros.Information($"Buscando configuração da plataforma Ideris.");
            _configuracoesPlataformaIderis = BuscarConfiguracaoPlataformaIntegradorIderis();
            _logParametros.Information($"Configuração da plataforma Ideris obtida com sucesso.");
        }

        /// <summary>
        /// The method queries MU for the configuration of the platform oid that the Ideris
        /// repository reports. An API error or an empty result is logged to the file and to
        /// MuLogErroSite, then thrown.
        /// </summary>
        private PlataformaECommerceDto BuscarConfiguracaoPlataformaIntegradorIderis()
        {
            // The error record is prepared up front and filled in only on a failure path. Codigo
            // "0" marks it as not tied to a specific record.
            MuLogErroSiteDto muLogErroSiteDto = new MuLogErroSiteDto()
            {
                Objeto = ObjetoIntegracaoECommerce.PARAMETRO.ToString(),
                Operacao = OperacaoIntegracaoECommerce.VAL.ToString(),
                Codigo = "0"
            };

            FiltroConfiguracaoPlataformaDto filtroConfiguracaoPlataformaDto = new FiltroConfiguracaoPlataformaDto()
            {
                OidPlataforma = _iderisRepository.ObterOidPlataforma()
            };

            ResponseMuDto<IList<PlataformaECommerceDto>> muResponse = _muRepository.ObterConfiguracaoPlataformaEcommerce(filtroConfiguracaoPlataformaDto);
            if (muResponse.HasError)
            {
                string msgErro = $"Erro ao obter configuração da plataforma [{_iderisRepository.ObterOidPlataforma()} - Ideris]: {muResponse.Error.UserMessage}";
                _logParametros.Error(msgErro);
                muLogErroSiteDto.ComandoErro = muResponse.StringChamadaApi;
                muLogErroSiteDto.MensagemErro = msgErro;
                _muRepository.GravarMuLogErroSite(muLogErroSiteDto);
                // The thrown message carries the API's user message plus the call string, so the
                // caller can see which request failed.
                throw new Exception(muResponse.Error.UserMessage + "| Chamada API: [" + muResponse.StringChamadaApi + "]");
            }

            if (muResponse.Data == null || muResponse.Data.Count == 0)
            {
                string msgErro = $"Não foi encontrado a plataforma [{_iderisRepository.ObterOidPlataforma()} - Ideris] no cadastro de plataforma";
                _logParametros.Error(msgErro);
                muLogErroSiteDto.ComandoErro = muResponse.StringChamadaApi;
                muLogErroSiteDto.MensagemErro = msgErro;
                _muRepository.GravarMuLogErroSite(muLogErroSiteDto);
                throw new Exception(msgErro);
            }

            // If MU returns several configurations, only the first is used.
            return muResponse.Data[0];
        }

        /// <summary>
        /// The method looks up one parameter by filial, internal name and platform, and returns the
        /// first match. On an error or an empty result it throws after recording the failure in
        /// MuLogErroSite.
        /// </summary>
        public ParametrizacoesECommerceDto ObterParametrizacaoIderis(string parametro, int oidFilial, ObjetoIntegracaoECommerce objetoIntegracao)
        {
            MuLogErroSiteDto muLogErroSiteDto = new MuLogErroSiteDto()
            {
                Objeto = objetoIntegracao.ToString(),
                Operacao = OperacaoIntegracaoECommerce.VAL.ToString(),
                Codigo = "0"
            };

            FiltroParametrizacoesECommerceDto filtroParametrizacoesECommerceDto = new FiltroParametrizacoesECommerceDto()
            {
                OidFilial = oidFilial,
                NomeInternoParametro = parametro,
                OidPlataforma = _iderisRepository.ObterOidPlataforma()
            };

            ResponseMuDto<IList<ParametrizacoesECommerceDto>> muResponse = _muRepository.ObterParametrizacaoEcommerce(filtroParametrizacoesECommerceDto);
            if (muResponse.HasError)
            {
                string msgErro;

                // A second query, with the same filter, fetches the parameter's display name for
                // the message. If that query also fails or returns nothing, the internal name is
                // used instead.
                ResponseMuDto<IList<ParametroECommerceDto>> muResponsev2 = _muRepository.ObterParametroEcommerce(filtroParametrizacoesECommerceDto);
                if (!muResponsev2.HasError && muResponsev2.Data?.Count > 0)
                {
                    msgErro = $"Erro ao obter parâmetro [{muResponsev2.Data[0].NomeParametro}]: {muResponse.Error.UserMessage}.";
                }
                else
                {
                    msgErro = $"Erro ao obter parâmetro  [{filtroParametrizacoesECommerceDto.NomeInternoParametro}] : {muResponse.Error.UserMessage}.";
                }
                muLogErroSiteDto.MensagemErro = msgErro;
                _muRepository.GravarMuLogErroSite(muLogErroSiteDto);
                throw new Exception(muResponse.Error.UserMessage + "| Chamada API: [" + muResponse.StringChamadaApi + "]");
            }

            if (muResponse.Data == null || muResponse.Data.Count == 0)
            {
                string msgErro;

                // Same display-name fallback as the error branch. Here the API call string is also
                // kept in ComandoErro.
                ResponseMuDto<IList<ParametroECommerceDto>> muResponseV2 = _muRepository.ObterParametroEcommerce(filtroParametrizacoesECommerceDto);
                if (!muResponseV2.HasError && muResponseV2.Data?.Count > 0)
                {
                    msgErro = $"Parâmetro [{muResponseV2.Data[0].NomeParametro}] não encontrado no cadastro de plataforma.";
                }
                else
                {
                    msgErro = $"Parâmetro [{filtroParametrizacoesECommerceDto.NomeInternoParametro}] não encontrado no cadastro de plataforma.";
                }
                muLogErroSiteDto.ComandoErro = muResponse.StringChamadaApi;
                muLogErroSiteDto.MensagemErro = msgErro;
                _muRepository.GravarMuLogErroSite(muLogErroSiteDto);
                throw new Exception(msgErro + " Log de erro gravado em MuLogErroSite.");
            }

            return muResponse.Data[0];
        }

        /// <summary>
        /// The comparison is on trimmed, upper-cased text, so " Pago " and "pago" count as
        /// duplicates. Both values must be non-null. When they match, the method writes the clash
        /// to MuLogErroSite and throws.
        /// </summary>
        public void VerificarDuplicidadeParametros(string valorParametro1, string valorParametro2, string parametro1, string parametro2, ObjetoIntegracaoECommerce objetoIntegracao)
        {
            if (valorParametro1.Trim().ToUpper().Equals(valorParametro2.Trim().ToUpper()))
            {
                MuLogErroSiteDto muLogErroSiteDto = new MuLogErroSiteDto()
                {
                    Objeto = objetoIntegracao.ToString(),
                    Operacao = OperacaoIntegracaoECommerce.VAL.ToString(),
                    Codigo = "0"
                };

                string nomeParametro1 = string.Empty;
                string nomeParametro2 = string.Empty;
                // Display names are fetched only once a clash is found, so the usual non-duplicate
                // path makes no MU calls. If one of these lookups throws, its exception replaces
                // the duplicate error.
                nomeParametro1 = ObterNomeParametroMU(parametro1);
                nomeParametro2 = ObterNomeParametroMU(parametro2);

                var msgErro = $"Os parâmetros '{nomeParametro1}' e '{nomeParametro2}' " +
                    $"não podem ser iguais no cadastro da plataforma.";
                muLogErroSiteDto.MensagemErro = msgErro;
                muLogErroSiteDto.ComandoErro = "Duplicidade de  Valor de Parâmetros";
                _muRepository.GravarMuLogErroSite(muLogErroSiteDto);
                throw new Exception(msgErro + " Log de erro gravado em MuLogErroSite.");
            }
        }

        /// <summary>
        /// When either DTO is null the check is skipped, so a parameter that failed to load never
        /// counts as a duplicate. When both are present, each Valor must be non-null.
        /// </summary>
        public void VerificarDuplicidadeParametros(ParametrizacoesECommerceDto parametro1, ParametrizacoesECommerceDto parametro2)
        {
            if (parametro1 != null && parametro2 != null && parametro1.Valor.Trim().ToUpper().Equals(parametro2.Valor.Trim().ToUpper()))
            {
                MuLogErroSiteDto muLogErroSiteDto = new MuLogErroSiteDto()
                {
                    Objeto = ObjetoIntegracaoECommerce.PARAMETRO.ToString(),
                    Operacao = OperacaoIntegracaoECommerce.VAL.ToString(),
                    Codigo = "0"
                };

                var msgErro = $"Os parâmetros '{parametro1.NomeParametro}' e '{parametro2.NomeParametro}' " +
                    $"não podem ser iguais no cadastro da plataforma.";
                muLogErroSiteDto.MensagemErro = msgErro;
                muLogErroSiteDto.ComandoErro = "Duplicidade de  Valor de Parâmetros";
                _muRepository.GravarMuLogErroSite(muLogErroSiteDto);
                throw new Exception(msgErro + " Log de erro gravado em MuLogErroSite.");
            }
        }

        /// <summary>
        /// The method returns the parameter's display name. It falls back to the internal name when
        /// MU finds no match, and throws only on an API error.
        /// </summary>
        public string ObterNomeParametroMU(string parametro)
        {
            FiltroParametroECommerceDto filtroParametroECommerceDto = new FiltroParametroECommerceDto()
            {
                NomeInternoParametro = parametro,
                OidPlataforma = _iderisRepository.ObterOidPlataforma()
            };

            ResponseMuDto<IList<ParametroECommerceDto>> muResponse = _muRepository.ObterParametroEcommerce(filtroParametroECommerceDto);
            if (!muResponse.HasError)
            {
                return muResponse.Data?.Count > 0 ? muResponse.Data[0].NomeParametro : parametro;
            }

            throw new Exception(muResponse.Error.UserMessage + " | ChamadaAPI: " + muResponse.StringChamadaApi);
        }

        /// <summary>
        /// The static list is replaced with an empty list before the fetch. If the fetch throws,
        /// the list stays empty rather than null, so ObterListaStatusIntegradorIderis(false) will
        /// not retry it.
        /// </summary>
        public void GerarDicionarioStatusIntegradorIderis()
        {
            _listaStatusIderis = new List<StatusPedidoIderisDto>();
            try
            {
                _logParametros.Information($"Buscando lista de status do integrador Ideris.");
                _listaStatusIderis.AddRange(BuscarListaStatusIntegrador());
                _logParametros.Information($"Lista de status do integrador Ideris obtida com sucesso.");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Trace with Total 120: requests go out with 0, 50 and 100, and pagina then moves to 50,
        /// 100 and 150. At 150 it is at or past 120, so the loop stops after three calls. A failed
        /// or empty response also stops the loop, and whatever was collected so far is returned.
        /// </summary>
        private List<StatusPedidoIderisDto> BuscarListaStatusIntegrador()
        {
            List<StatusPedidoIderisDto> listaStatus = new List<StatusPedidoIderisDto>();
            int pagina = 0;
            int proximaPagina = pagina + _limitePagina;

            while (true)
            {
                try
                {
                    ResultadoOperacao<ResultadoOperacaoIderis<List<StatusPedidoIderisDto>>> resultadoIderis = _iderisRepository.ObterListaStatusECommerce(pagina, GetLogger());

                    if (resultadoIderis.Status == StatusOperacao.SUCESSO && resultadoIderis.Resultado.ObjetoRetorno.Count > 0)
                    {
                        resultadoIderis.Resultado.ObjetoRetorno.ForEach(status => {
                            listaStatus.Add(status);
                        });

                        // pagina moves forward before the Total check, so the stop test uses the
                        // start of the next request, not the one just made.
                        pagina = proximaPagina;

                        if (pagina >= resultadoIderis.Resultado.Total)
                        {
                            LogInfo("Concluída busca de STATUS API Ideris.");
                            LogInfo("");
                            break;
                        }

                        proximaPagina = pagina + _limitePagina;
                    }
                    else
                    {
                        // A non-success status is neither logged nor thrown here, so the caller
                        // may get a partial or empty list with no error.
                        break;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the repository are logged to the parameter file and
                    // rethrown, which ends the paging.
                    _logParametros.Error($"Erro ao obter status do integrador: {e.Message}.");
                    throw e;
                }
            }

            return listaStatus;
        }

        /// <summary>
        /// Each try block loads a group of related parameters. A failure stores null for that
        /// group's keys, so all eight keys end up present, some of them null. Later blocks read
        /// values stored by earlier ones through ObterParametrizacao, so the order of the blocks
        /// matters.
        /// </summary>
        public void GerarDicionarioDeParametros()
        {
            _logParametros.Information($"Carregando parâmetros da plataforma de integração Ideris.");
            CarregarConfiguracoesPlataformaIntegracaoIderis();
            _dicionarioParametros = new Dictionary<string, ParametrizacoesECommerceDto>();                        
            try
            {
                ParametrizacoesECommerceDto statusImportar = ObterParametrizacaoIderis(STATUS_PEDIDO_IMPORTAR, _configuracoesPlataformaIderis.OidFilial, ObjetoIntegracaoECommerce.PARAMETRO);
                ParametrizacoesECommerceDto statusCustomizado = ObterParametrizacaoIderis(NOVO_STATUS_PEDIDO_IMPORTADO, _configuracoesPlataformaIderis.OidFilial, ObjetoIntegracaoECommerce.PARAMETRO);
                // If the two values clash, both keys are stored as null by the catch below, not
                // just one of them.
                VerificarDuplicidadeParametros(statusImportar, statusCustomizado);
                _dicionarioParametros.Add(STATUS_PEDIDO_IMPORTAR, statusImportar);
                _dicionarioParametros.Add(NOVO_STATUS_PEDIDO_IMPORTADO, statusCustomizado);    
            }
            catch (Exception e)
            {
                _logParametros.Error($"Erro ao adicionar STATUS_PEDIDO_IMPORTAR: STATUS_PEDIDO_IMPORTAR : {e.Message}");
                _dicionarioParametros.Add(STATUS_PEDIDO_IMPORTAR, null);
                _dicionarioParametros.Add(NOVO_STATUS_PEDIDO_IMPORTADO, null);
            }

            try
            {
                // Independent parameters get their own try block, so one missing parameter does
                // not blank out the others.
                _dicionarioParametros.Add(LIBERAR_PENDENCIA_COMERCIAL, ObterParametrizacaoIderis(LIBERAR_PENDENCIA_COMERCIAL, _configuracoesPlataformaIderis.OidFilial, ObjetoIntegracaoECommerce.PARAMETRO));
            }
            catch (Exception)
            {
                _dicionarioParametros.Add(LIBERAR_PENDENCIA_COMERCIAL, null);
            }


            try
            {
                _dicionarioParametros.Add(DIAS_GERAR_PREVISAO_ENTREGA, ObterParametrizacaoIderis(DIAS_GERAR_PREVISAO_ENTREGA, _configuracoesPlataformaIderis.OidFilial, ObjetoIntegracaoECommerce.PARAMETRO));
            }
            catch (Exception)
            {
                _dicionarioParametros.Add(DIAS_GERAR_PREVISAO_ENTREGA, null);
            }

            try
            {
                _dicionarioParametros.Add(CADASTRAR_CLIENTES_COM_LETRAS_MAIUSCULAS, ObterParametrizacaoIderis(CADASTRAR_CLIENTES_COM_LETRAS_MAIUSCULAS, _configuracoesPlataformaIderis.OidFilial, ObjetoIntegracaoECommerce.PARAMETRO));
            }
            catch (Exception)
            {
                _dicionarioParametros.Add(CADASTRAR_CLIENTES_COM_LETRAS_MAIUSCULAS, null);
            }

            try
            {
                ParametrizacoesECommerceDto statusCancelado = ObterParametrizacaoIderis(STATUS_PEDIDO_CANCELADO, _configuracoesPlataformaIderis.OidFilial, ObjetoIntegracaoECommerce.PARAMETRO);
                ParametrizacoesECommerceDto statusFaturado = ObterParametrizacaoIderis(STATUS_PEDIDO_FATURADO, _configuracoesPlataformaIderis.OidFilial, ObjetoIntegracaoECommerce.PARAMETRO);
                // This reads the value stored by the first block. If that block failed it is null,
                // and the checks that use it are skipped.
                ParametrizacoesECommerceDto statusImportado = ObterParametrizacao(NOVO_STATUS_PEDIDO_IMPORTADO);
                // Cancelled, invoiced and imported statuses must differ pairwise. Any clash nulls
                // both cancelled and invoiced.
                VerificarDuplicidadeParametros(statusCancelado, statusFaturado);
                VerificarDuplicidadeParametros(statusCancelado, statusImportado);
                VerificarDuplicidadeParametros(statusImportado, statusFaturado);
                _dicionarioParametros.Add(STATUS_PEDIDO_FATURADO, statusFaturado);
                _dicionarioParametros.Add(STATUS_PEDIDO_CANCELADO, statusCancelado);
            }
            catch (Exception)
            {
                _dicionarioParametros.Add(STATUS_PEDIDO_CANCELADO, null);
                _dicionarioParametros.Add(STATUS_PEDIDO_FATURADO, null);

                // The first block always adds this key, so the guard only keeps Add from throwing
                // a duplicate-key ArgumentException. That exception would otherwise escape this
                // catch.
                if (!_dicionarioParametros.ContainsKey(NOVO_STATUS_PEDIDO_IMPORTADO))
                {
                    _dicionarioParametros.Add(NOVO_STATUS_PEDIDO_IMPORTADO, null);
                }
            }

            try
            {
                ParametrizacoesECommerceDto statusEntregue = ObterParametrizacaoIderis(STATUS_PEDIDO_ENTREGUE, _configuracoesPlataformaIderis.OidFilial, ObjetoIntegracaoECommerce.PARAMETRO);
                // These come from the previous block's entries. If that block failed they are
                // null, the comparisons below are skipped, and only the delivered status is
                // validated and stored.
                ParametrizacoesECommerceDto statusCancelado = ObterParametrizacao(STATUS_PEDIDO_CANCELADO);
                ParametrizacoesECommerceDto statusFaturado = ObterParametrizacao(STATUS_PEDIDO_FATURADO);
                VerificarDuplicidadeParametros(statusCancelado, statusEntregue);
                VerificarDuplicidadeParametros(statusEntregue, statusFaturado);
                _dicionarioParametros.Add(STATUS_PEDIDO_ENTREGUE, statusEntregue);
            }
            catch (Exception)
            {
                _dicionarioParametros.Add(STATUS_PEDIDO_ENTREGUE, null);
            }

        }

        public ParametrizacoesECommerceDto ObterParametrizacao(string nomeInternoParametro)
        {
            // A null name becomes "" because Dictionary throws on null keys. An unknown name, or a
            // parameter that failed to load, yields null. GerarDicionarioDeParametros must have
            // run first, or the dictionary is still null.
            return _dicionarioParametros.TryGetValue(nomeInternoParametro ?? "", out var parametrizacao) ? parametrizacao : null;
        }

        public PlataformaECommerceDto ObterConfiguracaoPlataformaIderis(bool buscarApi)
        {
            // The value is fetched on the first use, or whenever the caller forces a refresh. If
            // the fetch throws, the previous cached value is left unchanged.
            if (buscarApi || _configuracoesPlataformaIderis == null)
            {
                _configuracoesPlataformaIderis = BuscarConfiguracaoPlataformaIntegradorIderis();
            }

            return _configuracoesPlataformaIderis;
        }

        public List<StatusPedidoIderisDto> ObterListaStatusIntegradorIderis(bool buscarApi)
        {
            // Same lazy pattern as the platform configuration. Unlike GerarDicionarioDeParametros,
            // this sets the field only after BuscarListaStatusIntegrador returns, so a failed
            // fetch keeps the old list.
            if (buscarApi || _listaStatusIderis == null)
            {
                _listaStatusIderis = BuscarListaStatusIntegrador();
            }
            return _listaStatusIderis;
        }
    }
}
