using SolmeVo.ViewsModel;

namespace SolmeVo.Tests;

public class LiberacaoTests
{
    [Fact]
    public void Filtro_alterna_e_escolher_outra_filial_fecha_o_painel()
    {
        var vm = new VMLiberacao();
        Assert.Equal(3, vm.retLiberacoes.Count);

        vm.FilterCommand.Execute(null);
        Assert.True(vm.Filtrar);
        vm.FilialSelecionada = "Filial Sul";
        Assert.False(vm.Filtrar);

        // The same branch again skips Refresh, so the panel stays open.
        vm.FilterCommand.Execute(null);
        vm.FilialSelecionada = "Filial Sul";
        Assert.True(vm.Filtrar);
        vm.FilterCommand.Execute(null);
        Assert.False(vm.Filtrar);
    }
}

public class InicioTests : Cenario
{
    static Dictionary<string, object> Sessao(string cpf, string tipo, string codigo = "0") =>
        new() { ["Cpf"] = cpf, ["TipoUser"] = tipo, ["Codigo"] = codigo };

    [Fact]
    public void ChecarSessao_escolhe_a_pagina_pela_sessao_salva()
    {
        Ver(Iniciar(), "Faça seu login");

        var motorista = Iniciar(Sessao("52998224725", "MOTORISTA"));
        Ver(motorista, "OLÁ, JOAO");
        Assert.Contains("[Início]", motorista.Tela());

        Ver(Iniciar(Sessao("11144477735", "MOTORISTA")), "Digite o código que enviamos por SMS");

        // Staff go to the shell with no server check, so a CPF the server does not know works.
        Ver(Iniciar(Sessao("00000000000", "COLABORADOR")), "[Início]");

        Ver(Iniciar(Sessao("52998224725", "MOTORISTA"), o => o.Offline = true), "Não há conexão de internet.");
    }
}
