/*
 * Numbers the Floor, Roof and Ceiling categories from 0 to 2.
 */
namespace Terracing.Entities;

internal enum ProductCategory
{
    Floor = 0,
    Roof = 1,
    Ceiling = 2,
}
