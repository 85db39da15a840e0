/*
 * Image reference holding a single Url, as listed in ProdutoIderisDto.Imagem.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class ImagemIderisDto
    {
        public string Url { get; set; }
    }
}
