/*
 * Copies the Ideris category tree into the MU API, splitting it into leaf subcategories and parent
 * categories. BuscarCategorias first opens a per-day log file and installs it as the shared
 * logger. It then pages through Ideris until every category is in memory, and only after that
 * classifies them and sends subcategories before categories. For each item the MU record is looked
 * up by Ideris id and platform oid and written only if absent; after a new write, any record of
 * the other kind with the same id is deleted. Errors on single items are logged and the loop moves
 * on, an ERRO status while fetching the list aborts the run, and OnFinalizar is raised at the end
 * in either case.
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
using System;
using System.Collections.Generic;
using System.Linq;


namespace MonitorIntegracaoECommerce.Business.Services
{
    public class CategoriaService : BaseService, ICategoriaService
    {
        /// <summary>
        /// Kept so the next ConfigurarLog can dispose this run's logger before creating a new one.
        /// </summary>
        private Logger _log;
        /// <summary>
        /// Raised with PlataformaIntegradorECommerce.Ideris when BuscarCategorias ends, whether the
        /// run succeeded or logged an error.
        /// </summary>
        public event Action<PlataformaIntegradorECommerce> OnFinalizar;
        /// <summary>
        /// Used only in the offset arithmetic after each page; it is not passed to the repository
        /// call.
        /// </summary>
        private readonly int _limitePagina = 50;

        public CategoriaService(IMapper mapper, IMURepository muRepository, IIderisRepository iderisRepository)
            : base(mapper, muRepository, iderisRepository)
        {
        }

        /// <summary>
        /// Called at the start of every run, so the file name follows the current day; disposing
        /// the old logger first flushes and releases its file.
        /// </summary>
        private void ConfigurarLog()
        {
            // With a culture whose date separator is "/", this gives a name in the form
            // dd_MM_yyyy, so each day gets its own file.
            var strDatePath = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "_");

            _log?.Dispose();
            // shared: true lets other logger instances write to the same file; once the file
            // reaches 1 GiB (1,073,741,824 bytes), Serilog stops writing further events to it
            // instead of rolling to a new file.
            _log = new LoggerConfiguration()
                    .WriteTo.File(TextHelper.ObterCaminhoLogs() + "LogCategoria/" + strDatePath + ".txt",
                        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                        fileSizeLimitBytes: 1_073_741_824, shared: true)
                    .CreateLogger();
            // This must happen before any LogInfo call, because the BaseService log helpers write
            // through this logger.
            SetLogger(_log);
        }

        public void BuscarCategorias()
        {
            ConfigurarLog();

            // skip is the offset sent to Ideris, and take holds the next offset. With Total 120,
            // pages at 0, 50 and 100 are read; after the third page skip becomes 150, which is >=
            // 120, so the loop ends.
            int skip = 0;
            int take = skip + _limitePagina;

            LogInfo("");
            LogInfo("Iniciando integração categorias API Ideris/MU");

            try
            {
                #region [ Integração categoroias ]

                List<CategoriaIderisDto> listaTodasCategoriasIderis = new List<CategoriaIderisDto>();

                // obter lista de categorias da API Ideris
                ResultadoOperacao<ResultadoOperacaoIderis<List<CategoriaIderisDto>>> resultListaCategorias;
                while (true)
                {
                    LogInfo($"Obtendo categorias API Ideris offset [{skip}].");

                    resultListaCategorias = _iderisRepository.ObterListaCategorias(skip, GetLogger());
                    // An empty page or a non-SUCESSO status ends paging. Only ERRO counts as
                    // failure; any other status keeps what was gathered so far.
                    if (resultListaCategorias.Status == StatusOperacao.SUCESSO && resultListaCategorias.Resultado.ObjetoRetorno.Count > 0)
                    {
                        listaTodasCategoriasIderis.AddRange(resultListaCategorias.Resultado.ObjetoRetorno);

                        skip = take;
                        if (skip >= resultListaCategorias.Resultado.Total)
                        {
                            LogInfo("Concluída integração departamentos API Ideris/MU.");
                            LogInfo("");
                            break;
                        }

                        take = skip + _limitePagina;
                    }
                    else
                    {
                        // Throwing here skips TratarCategoriasESubCategorias entirely, so nothing
                        // is written to MU from a partial list.
                        if (resultListaCategorias.Status == StatusOperacao.ERRO)
                        {
                            // Sem a lista completa, categorias cujas subcategorias faltam seriam tratadas como subcategorias.
                            throw new Exception($"Erro ao obter CATEGORIAS API Ideris: [{resultListaCategorias.Erro?.Mensagem}].");
                        }

                        break;
                    }
                }
                #endregion

                // This is reached only if paging ended without ERRO. The list may be empty, in
                // which case nothing is sent.
                TratarCategoriasESubCategorias(listaTodasCategoriasIderis);

            }
            catch (Exception ex)
            {
                // Exceptions from paging, or from any MU call inside the per-item loops, land
                // here; the items after the failing one are not processed.
                LogError("ERRO ao integrar CATEGORIA Ideris => API MU: " + ex.Message + " | " + ex.InnerException?.Message + ".");
            }

            // This sits after the try/catch, so listeners are notified on both success and
            // failure.
            OnFinalizar(PlataformaIntegradorECommerce.Ideris);

        }

        /// <summary>
        /// Splits the items by parent links: an item is a category if any item names it as
        /// IdCategoriaPai, and a subcategory otherwise. The two lists are therefore complements,
        /// and each item lands in exactly one. For example, A with no parent, B with parent A and C
        /// with parent B give categories A and B and subcategory C. Each test scans the whole list,
        /// so the cost grows with the square of the count.
        /// </summary>
        private void TratarCategoriasESubCategorias(List<CategoriaIderisDto> listaTodasCategoriasIderis)
        {
            //Enviar primeiro as subcategorias
            List<CategoriaIderisDto> listaSubCategorias = listaTodasCategoriasIderis.Where(categoria =>
            {
                //Se nenhuma outra categoria tem esse id como categoria pai então é uma subCategoria
                return !listaTodasCategoriasIderis.Any(x => x.IdCategoriaPai == categoria.Id);
            }).ToList();

            List<CategoriaIderisDto> listaCategorias = listaTodasCategoriasIderis.Where(categoria =>
            {
                //Se alguma outra categoria tem esse id como categoria pai então é uma categoria
                return listaTodasCategoriasIderis.Any(x => x.IdCategoriaPai == categoria.Id);
            }).ToList();

            LogInfo("Tratando SubCategorias Ideris.");
            TratarSubCategorias(listaSubCategorias);
            LogInfo("Concluido.");

            LogInfo("Tratando Categorias Ideris.");
            TratarCategorias(listaCategorias);
            LogInfo("Concluido.");
        }

        /// <summary>
        /// Each category is handled on its own. A return inside the ForEach lambda only ends the
        /// current item and moves on to the next one.
        /// </summary>
        private void TratarCategorias(List<CategoriaIderisDto> listaCategorias)
        {
            listaCategorias.ForEach(categoria =>
            {
                // The lookup filters by Ideris id and by the platform oid. A reply with no error
                // and null Data means no category exists yet, while an existing one is left
                // unchanged.
                ResponseMuDto<CategoriaECommerceDto> resultBuscaCategoriaPeloCode = _muRepository.ObterCategoriaPorCodigoIdIderis(new FiltroCategoriaDto()
                {
                    Codigo = categoria.Id,
                    OidPlataforma = _iderisRepository.ObterOidPlataforma()
                });

                if (!resultBuscaCategoriaPeloCode.HasError)
                {
                    if (resultBuscaCategoriaPeloCode.Data == null)
                    {
                        // Gravar categoria
                        LogInfo($"Categoria [{categoria.Descricao}], IdIderis [{categoria.Id}] ainda não foi cadastrada no banco MU. O Cadastro será realizado.");
                        ResponseMuDto<DadosAdicionaisProdutoECommerceDto> resultMUGravarCategoria = _muRepository.GravarCategoriaProdutoECommerceApiMU(new DadosAdicionaisProdutoECommerceDto
                        {
                            Codigo = categoria.Id,
                            Descricao = categoria.Descricao,
                            OidPlataforma = _iderisRepository.ObterOidPlataforma()
                        });

                        if (!resultMUGravarCategoria.HasError)
                        {
                            LogInfo($"Categoria [{categoria.Descricao}], IdIderis [{categoria.Id}] cadastrada com sucesso.");

                            LogInfo("Verificando se houve mundança de SubCategoria para Categoria no Ideris [" + categoria.Descricao + "].");
                            // After a new write, checks whether the same Ideris id is stored as a
                            // subcategory, which is the case when the item had no children in
                            // Ideris earlier. That old subcategory record is then deleted, so only
                            // the category remains.
                            ResponseMuDto<DadosAdicionaisProdutoECommerceDto> resultBuscaSubCatPeloCodeIdIderis = _muRepository.ObterSubCategoriaPorCodigoIdIderis(new FiltroCategoriaDto()
                            {
                                Codigo = categoria.Id,
                                OidPlataforma = _iderisRepository.ObterOidPlataforma()
                            });

                            if (!resultBuscaSubCatPeloCodeIdIderis.HasError)
                            {
                                if (resultBuscaSubCatPeloCodeIdIderis.Data != null)
                                {
                                    LogInfo("HOUVE mundança de SubCategoria para Categoria no Ideris [" + categoria.Descricao + "]. Ajustando cadastro na API MU.");
                                    ResponseMuDto<bool> resultExclusaoSubCatPeloCodeIdIderis = _muRepository.DeletarSubCategoriaPorCodigoIdIderis(new FiltroCategoriaDto()
                                    {
                                        Codigo = categoria.Id,
                                        OidPlataforma = _iderisRepository.ObterOidPlataforma()
                                    });

                                    if (resultExclusaoSubCatPeloCodeIdIderis.HasError)
                                    {
                                        LogError($"Erro remover SubCategoria [{categoria.Descricao}], IdIderis [{categoria.Id}] na API MU: {resultExclusaoSubCatPeloCodeIdIderis.Error.UserMessage}");
                                        // After a failed delete, both the new category and the old
                                        // subcategory record stay in MU.
                                        return;
                                    }

                                    LogInfo($"SubCategoria [{categoria.Descricao}], IdIderis [{categoria.Id}] removida com sucesso.");
                                }
                                else
                                {
                                    LogInfo("Não houve mundança de SubCategoria para Categoria no Ideris [" + categoria.Descricao + "].");
                                }
                            }
                            else
                            {
                                // The category is already written at this point. This method does
                                // not check for a leftover subcategory again on later runs,
                                // because the category lookup will then find data and return
                                // early.
                                LogError($"Erro ao verificar se Categoria [{categoria.Descricao}], IdIderis [{categoria.Id}] já está cadastrada no banco MU como SubCategoria: {resultBuscaSubCatPeloCodeIdIderis.Error.UserMessage}");
                            }

                        }
                        else
                        {
                            LogError($"Erro ao cadastrar Categoria [{categoria.Descricao}], IdIderis [{categoria.Id}] na API MU: {resultMUGravarCategoria.Error.UserMessage}");
                        }
                    }
                    else
                    {
                        //Já existe como categoria.
                        return;
                    }

                }
                else
                {
                    LogError($"Erro ao verificar se Categoria [{categoria.Descricao}], IdIderis [{categoria.Id}] já está cadastrada no banco MU: {resultBuscaCategoriaPeloCode.Error.UserMessage}");
                }
            });
        }

        /// <summary>
        /// This mirrors TratarCategorias: it looks up and writes subcategory records, and after a
        /// new write it deletes any category record with the same Ideris id.
        /// </summary>
        private void TratarSubCategorias(List<CategoriaIderisDto> listaSubCategorias)
        {
            listaSubCategorias.ForEach(categoria =>
            {
                // An existing subcategory is left untouched, so a description changed in Ideris is
                // not sent again.
                ResponseMuDto<DadosAdicionaisProdutoECommerceDto> resultBuscaSubCatPeloCodeIdIderis = _muRepository.ObterSubCategoriaPorCodigoIdIderis(new FiltroCategoriaDto()
                {
                    Codigo = categoria.Id,
                    OidPlataforma = _iderisRepository.ObterOidPlataforma()
                });

                if (!resultBuscaSubCatPeloCodeIdIderis.HasError)
                {
                    if (resultBuscaSubCatPeloCodeIdIderis.Data == null)
                    {
                        // Gravar Subcategoria
                        LogInfo($"SubCategoria [{categoria.Descricao}], IdIderis [{categoria.Id}] ainda não foi cadastrada no banco MU. O Cadastro será realizado.");
                        ResponseMuDto<DadosAdicionaisProdutoECommerceDto> resultMUGravarSubCategoria = _muRepository.GravarSubCategoriaProdutoECommerceApiMU(new DadosAdicionaisProdutoECommerceDto
                        {
                            Codigo = categoria.Id,
                            Descricao = categoria.Descricao,
                            OidPlataforma = _iderisRepository.ObterOidPlataforma()
                        });

                        if (!resultMUGravarSubCategoria.HasError)
                        {
                            LogInfo($"SubCategoria [{categoria.Descricao}], IdIderis [{categoria.Id}] cadastrada com sucesso.");

                            LogInfo("Verificando se houve mundança de Categoria para SubCategoria no Ideris [" + categoria.Descricao + "].");
                            // This finds a category record left over from when this id had
                            // children in Ideris.
                            ResponseMuDto<CategoriaECommerceDto> resultBuscaCatPeloCodeIdIderis = _muRepository.ObterCategoriaPorCodigoIdIderis(new FiltroCategoriaDto()
                            {
                                Codigo = categoria.Id,
                                OidPlataforma = _iderisRepository.ObterOidPlataforma()
                            });

                            if (!resultBuscaCatPeloCodeIdIderis.HasError)
                            {
                                if (resultBuscaCatPeloCodeIdIderis.Data != null)
                                {
                                    LogInfo("HOUVE mundança de Categoria para SubCategoria no Ideris [" + categoria.Descricao + "]. Ajustando cadastro na API MU.");
                                    ResponseMuDto<bool> resultExclusaoCatPeloCodeIdIderis = _muRepository.DeletarCategoriaPorCodigoIdIderis(new FiltroCategoriaDto()
                                    {
                                        Codigo = categoria.Id,
                                        OidPlataforma = _iderisRepository.ObterOidPlataforma()
                                    });

                                    if (resultExclusaoCatPeloCodeIdIderis.HasError)
                                    {
                                        LogError($"Erro remover Categoria [{categoria.Descricao}], IdIderis [{categoria.Id}] na API MU: {resultExclusaoCatPeloCodeIdIderis.Error.UserMessage}");
                                        return;
                                    }

                                    LogInfo($"Categoria [{categoria.Descricao}], IdIderis [{categoria.Id}] removida com sucesso.");
                                }
                                else
                                {
                                    LogInfo("Não houve mundança de Categoria para SubCategoria no Ideris [" + categoria.Descricao + "].");
                                }
                            }
                            else
                            {
                                LogError($"Erro ao verificar se SubCategoria [{categoria.Descricao}], IdIderis [{categoria.Id}] já está cadastrada no banco MU como Categoria: {resultBuscaCatPeloCodeIdIderis.Error.UserMessage}");
                            }

                        }
                        else
                        {
                            LogError($"Erro ao cadastrar SubCategoria [{categoria.Descricao}], IdIderis [{categoria.Id}] na API MU: {resultMUGravarSubCategoria.Error.UserMessage}");
                        }
                    }
                    else
                    {
                        //Já existe como subcategoria.
                        return;
                    }

                }
                else
                {
                    LogError($"Erro ao verificar se SubCategoria [{categoria.Descricao}], IdIderis [{categoria.Id}] já está cadastrada no banco MU: {resultBuscaSubCatPeloCodeIdIderis.Error.UserMessage}");
                }
            });
        }
    }

}
