/*
 * Numbered kinds of additional registration data: brand, department, category, subcategory.
 */
namespace MonitorIntegracaoECommerce.Enums
{
    public enum TipoCadastroDadosAdicionaisEnum : int
    {
        MarcaECommerce = 0,
        DepartamentoECommerce = 1,
        CategoriaECommerce = 2,
        SubCategoriaECommerce = 3
    }
}
