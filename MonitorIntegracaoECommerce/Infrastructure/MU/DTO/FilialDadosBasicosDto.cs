/*
 * List item of ObterListaDadosBasicosFiliais, carrying Oid, Codigo, Nome and a string Cnpj.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class FilialDadosBasicosDto
    {
        public int Oid { get; set; }
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Cnpj { get; set; }
    }
}
