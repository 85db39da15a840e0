/*
 * Result object whose only field is the boolean Excluido.
 */
namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class GenericDeleteOutputDto
    {
        public bool Excluido { get; set; }
    }
}
