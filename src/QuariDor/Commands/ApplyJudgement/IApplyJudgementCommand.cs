namespace QuariDor.Commands.ApplyJudgement
{
}
