namespace QuariDor.Commands.Delete
{
}
