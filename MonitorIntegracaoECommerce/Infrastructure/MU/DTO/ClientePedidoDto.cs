/*
 * Block nested in PedidoDto.Cliente. Every field is a string except CodigoSegmento, an int that
 * defaults to 0. CodigoCidade is a string here while CidadeDto.Codigo is an int, so converting
 * between them means formatting or parsing the number.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ClientePedidoDto
    {
        public string Nome { get; set; }
        public string RazaoSocial { get; set; }
        public string CpfCnpj { get; set; }
        public string Email { get; set; }
        public string Telefone { get; set; }
        public string Celular { get; set; }
        public string InscricaoEstadual { get; set; }
        public int CodigoSegmento { get; set; }
        public string Cep { get; set; }
        public string Endereco { get; set; }
        public string NumeroEndereco { get; set; }
        public string ComplementoEndereco { get; set; }
        public string Bairro { get; set; }
        public string CodigoCidade { get; set; }
        public string NomeCidade { get; set; }
        public string SiglaUf { get; set; }
        public string Referencia { get; set; }
    }
}
