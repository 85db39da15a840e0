/*
 * Registers the AutoMapper maps between the local product DTOs and the Ideris DTOs. The
 * constructor registers a self-map for the generic Ideris response wrapper, then calls one helper
 * for each direction. The outbound maps are for creating and updating products on the Ideris side.
 * They rename ID fields to their Ideris variants and rescale weight and package dimensions. The
 * inbound maps rename them back and carry no scaling.
 */
using AutoMapper;
using MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO;

namespace MonitorIntegracaoECommerce.Configuration
{
    public class MappingProfileIderis : Profile
    {
        public MappingProfileIderis()
        {
            // Uses the non-generic typeof overload because an open generic type can't be written
            // as a type argument. This lets IderisResponseReturnDto<T> map onto itself for any T
            // without a separate map for each payload type.
            CreateMap(typeof(IderisResponseReturnDto<>), typeof(IderisResponseReturnDto<>));
            ConfigurationIderisMapping();                        
        }

        private void ConfigurationIderisMapping()
        {
            MapIderisCadastroMapping();
            MapIderisAtualizacaoMapping();
            MapIderisToStoneMapping();
            MapIderisStoneSimpleToStoneMapping();
            MapIderisCompostoStoneToStoneMapping();
        }

        /// <summary>
        /// Any destination member not named in a ForMember here is filled by AutoMapper's same-name
        /// convention.
        /// </summary>
        private void MapIderisCadastroMapping()
        {
            CreateMap<ProdutoReturnDto, ProdutoIderisCadastroDto>()
                .ForMember(destino => destino.CategoriaIdIderis, map =>
                    {
                        map.MapFrom(origem => origem.CategoriaId);
                    }
                )
                .ForMember(destino => destino.MarcaIdIderis, map =>
                    {
                        map.MapFrom(origem => origem.MarcaId);
                    }
                )
                .ForMember(destino => destino.DepartamentoIdIderis, map =>
                    {
                        map.MapFrom(origem => origem.DepartamentoId);
                    }
                )
                .ForMember(destino => destino.Imagem, map =>
                    {
                        map.MapFrom(origem => origem.CaminhoImagem);
                    }
                )
                .ForMember(destino => destino.Peso, map => map.MapFrom(origem => origem.Peso * 1000))
                .ForMember(destino => destino.ComprimentoEmbalagem, opt => opt.MapFrom(origem => origem.ComprimentoEmbalagem / 100))
                .ForMember(destino => destino.LarguraEmbalagem, opt => opt.MapFrom(origem => origem.LarguraEmbalagem / 100))
                .ForMember(destino => destino.AlturaEmbalagem, opt => opt.MapFrom(origem => origem.AlturaEmbalagem / 100))
                ;
        }

        /// <summary>
        /// Mirrors the creation map, with one extra member, SubCategoriaIdIderis. Keep the weight
        /// and dimension scaling identical to MapIderisCadastroMapping, or created and updated
        /// products will disagree.
        /// </summary>
        private void MapIderisAtualizacaoMapping()
        {
            CreateMap<ProdutoReturnDto, ProdutoIderisAtualizacaoDto>()
                .ForMember(destino => destino.CategoriaIdIderis, map =>
                    {
                        map.MapFrom(origem => origem.CategoriaId);
                    }
                )
                .ForMember(destino => destino.SubCategoriaIdIderis, map =>
                    {
                        // SubCategoriaIdIderis takes the same CategoriaId as CategoriaIdIderis, so
                        // both Ideris fields receive one value.
                        map.MapFrom(origem => origem.CategoriaId);
                    }
                )
                .ForMember(destino => destino.MarcaIdIderis, map =>
                    {
                        map.MapFrom(origem => origem.MarcaId);
                    }
                )
                .ForMember(destino => destino.DepartamentoIdIderis, map =>
                {
                    map.MapFrom(origem => origem.DepartamentoId);
                }
                )
                .ForMember(destino => destino.Imagem, map =>
                {
                    map.MapFrom(origem => origem.CaminhoImagem);
                }
                )
                .ForMember(destino => destino.Peso, map => map.MapFrom(origem => origem.Peso * 1000))
                .ForMember(destino => destino.ComprimentoEmbalagem, opt => opt.MapFrom(origem => origem.ComprimentoEmbalagem / 100))
                .ForMember(destino => destino.LarguraEmbalagem, opt => opt.MapFrom(origem => origem.LarguraEmbalagem / 100))
                .ForMember(destino => destino.AlturaEmbalagem, opt => opt.MapFrom(origem => origem.AlturaEmbalagem / 100))
                ;
        }

        /// <summary>
        /// Inbound map from an Ideris product back to ProdutoReturnDto. The Ideris Id lands in
        /// IdProdutoIntegrador rather than in any same-named Id on the destination. Weight and
        /// dimensions are not rescaled here, so any same-named members copy over unchanged.
        /// </summary>
        private void MapIderisToStoneMapping()
        {
            CreateMap<ProdutoIderisDto, ProdutoReturnDto>()
                .ForMember(destino => destino.IdProdutoIntegrador, map =>
                {
                    map.MapFrom(origem => origem.Id);
                }
                )
                .ForMember(destino => destino.CategoriaId, map =>
                {
                    map.MapFrom(origem => origem.CategoriaIdIderis);
                }
                )
                .ForMember(destino => destino.MarcaId, map =>
                {
                    map.MapFrom(origem => origem.MarcaIdIderis);
                }
                )
                .ForMember(destino => destino.DepartamentoId, map =>
                {
                    map.MapFrom(origem => origem.DepartamentoIdIderis);
                }
                );
        }

        /// <summary>
        /// A second inbound source type for the same destination. Only Id is renamed.
        /// ProdutoComposto and Sku are mapped explicitly even though their names already match.
        /// </summary>
        private void MapIderisStoneSimpleToStoneMapping()
        {
            CreateMap<ProdutoIderisSimplesDto, ProdutoReturnDto>()
                .ForMember(destino => destino.IdProdutoIntegrador, map =>
                {
                    map.MapFrom(origem => origem.Id);
                })
                .ForMember(destino => destino.ProdutoComposto, map =>
                {
                    map.MapFrom(origem => origem.ProdutoComposto);
                }
                )
                .ForMember(destino => destino.Sku, map =>
                {
                    map.MapFrom(origem => origem.Sku);
                }
                );
        }

        /// <summary>
        /// Maps a linked-product entry member by member using identical names.
        /// </summary>
        private void MapIderisCompostoStoneToStoneMapping()
        {
            CreateMap<ProdutoCompostoIderisDto, ProdutoCompostoDto>()
                .ForMember(destino => destino.IdProdutoVinculado, map =>
                {
                    map.MapFrom(origem => origem.IdProdutoVinculado);
                }
                )
                .ForMember(destino => destino.QuantidadeProdutoVinculado, map =>
                {
                    map.MapFrom(origem => origem.QuantidadeProdutoVinculado);
                }
                )
                .ForMember(destino => destino.SkuProdutoVinculado, map =>
                {
                    map.MapFrom(origem => origem.SkuProdutoVinculado);
                }
                );
        }
    }
}
