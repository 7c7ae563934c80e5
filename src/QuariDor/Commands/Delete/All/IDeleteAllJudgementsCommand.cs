namespace QuariDor.Commands.Delete.All
{
}
