/*
 * Data holder pairing a platform id with an optional first characteristic id.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ConverterEmProdutoECommerceComVariacaoInputDto
    {
        public int OidPlataforma { get; set; }
        public int? IdCaracteristicaVariacao1 { get; set; }
    }
}
