/*
 * Drives the load (carga) screens through the Telefone harness against the API that Cenario
 * restarts for each test. It covers map links for the unloading and loading points, posting load
 * and unloading weights with their alert sequences, and opening and emailing a load's file. It
 * also calls VMAgendamentos.GetAgendamentos directly to check its flags, and checks the PAlert
 * popup's buttons and events. Most tests begin at Cargas(), which seeds a driver session and a
 * camera image and then expands the first load card. Assertions combine screen text with the
 * records the API stored in Dados, whose indices refer to that run's freshly seeded data.
 */
using System.Globalization;
using SolmeVo.Host;

namespace SolmeVo.Tests;

public class CargaTests : Cenario
{
    /// <summary>João, logged in, on the loads page after a refresh; the camera returns a PNG.</summary>
    static Telefone Cargas()
    {
        // The file name is fixed inside the shared temp folder, so every call overwrites the same
        // file; its path goes to the phone through the Foto option, and tapping "Foto do ticket"
        // later relies on it.
        var foto = Path.Combine(Path.GetTempPath(), "ticket-teste.png");
        File.WriteAllBytes(foto, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
        // These preferences make startup treat the phone as already logged in as a driver with
        // device code "0"; Iniciar returns only after the app has settled.
        var t = Iniciar(new() { ["Cpf"] = "52998224725", ["TipoUser"] = "MOTORISTA", ["Codigo"] = "0" }, o => o.Foto = foto);
        Ver(t, "[Início]");
        Ok(t.Aba("Serviços"));
        Tocar(t, "Agendamentos");
        // "barra 1" expands the first card, and Ver waits for the unloading status, so callers
        // receive a phone whose card contents are already on screen.
        Tocar(t, "barra 1");
        Ver(t, "DESCARGA CONCLUIDA");
        return t;
    }

    [Fact]
    public void Apontar_carga_com_foto_registra_o_peso()
    {
        var t = Cargas();
        // The card shows both an embarque row without authorization and one carrying authorization
        // 884411.
        Assert.Contains("SEM AUTORIZAÇÃO", t.Tela());
        Assert.Contains("AUTORIZAÇÃO: 884411", t.Tela());

        Tocar(t, "MAPA");
        // The plain MAPA button opens the unloading place; each MAPA CARGA button opens the place
        // of one loading row, chosen by the index passed to Tocar.
        Ver(t, "mapa aberto em -23.9608,-46.3336 (PORTO DE SANTOS)");
        Tocar(t, "MAPA CARGA");
        Ver(t, "mapa aberto em -22.7253,-47.6492 (FAZENDA BOA VISTA)");
        // A device culture with the dot as decimal separator reads the same coordinates.
        t.Principal.Invocar(() => CultureInfo.CurrentCulture = new CultureInfo("en-US"));
        // The second loading row is tapped while the culture is en-US; the culture is set back to
        // pt-BR right after, so the rest of the test runs as before, and the expected text prints
        // the coordinates with a dot.
        Ok(t.Tocar("MAPA CARGA", 2));
        t.Principal.Invocar(() => CultureInfo.CurrentCulture = new CultureInfo("pt-BR"));
        Ver(t, "mapa aberto em -22.8219,-47.2669 (ARMAZÉM SUMARÉ)");
        Ok(t.Tocar("MAPA CARGA", 3));
        // The third loading row has no coordinates, so an alert appears instead of a map and must
        // be closed before the next tap.
        Ver(t, "Sem coordenadas desse local!");
        Ok(t.Responder("OK"));

        Tocar(t, "APONTAR CARGA");
        Ver(t, "=== VCarga");
        // Each Enviar is followed by a confirmation answered "Sim". The alerts that follow show
        // the order of checks: "12" fails the three-digit minimum, "41000" then fails for lack of
        // a photo, and only once both pass does the location prompt appear.
        Digitar(t, "Peso líquido", "12");
        Tocar(t, "Enviar");
        Ok(t.Responder("Sim"));
        Ver(t, "Peso líquido deve conter no mínimo 3 dígitos!");
        Ok(t.Responder("OK"));
        Digitar(t, "Peso líquido", "41000");
        Tocar(t, "Enviar");
        Ok(t.Responder("Sim"));
        Ver(t, "E necessário uma foto do ticket de carga!");
        Ok(t.Responder("OK"));
        Tocar(t, "Foto do ticket");
        Digitar(t, "Peso líquido", "000");
        Tocar(t, "Enviar");
        Responder(t, "Você permiti a coleta da sua localização", "Sim");
        // The "000" attempt passes both checks and the location prompt but ends on the date alert,
        // so the weight is typed again before the send that succeeds.
        Responder(t, "data de descarga deve ser maior que data e hora atual!", "OK");
        Digitar(t, "Peso líquido", "41000");
        Tocar(t, "Enviar");
        Ok(t.Responder("Sim"));
        Ver(t, "Deseja realmente enviar essa transação?");
        Ok(t.Responder("Sim"));
        Ver(t, "Peso de carga apontado com sucesso!");
        Ver(t, "vibrou 1 s");
        Ver(t, "=== VAgendamentos");
        Tocar(t, "barra 1");
        Ver(t, "PESO: 41000 KG");
        // The first load now holds a type 1 transaction for 41000 at LocalId 10, the record a load
        // posting leaves.
        Assert.Contains(Dados.Cargas[0].CargaTransacoes, x => x.TransacaoTipoId == 1 && x.Quantidade == 41000 && x.LocalId == 10);
    }

    [Fact]
    public void Apontar_descarga_usa_a_chave_e_conclui_a_descarga()
    {
        var t = Cargas();
        Tocar(t, "APONTAR DESCARGA");
        Ver(t, "=== VDescarga");
        // The first "chave" leaves the weight field reading 0; after the second it reads empty,
        // and only then is 36900 typed.
        t.Executar("chave");
        Ver(t, "[Peso líquido: 0]");
        Tocar(t, "Enviar");
        // Refusing location still lets the flow reach the digit check, which rejects the value 0.
        Responder(t, "Você permiti a coleta da sua localização", "Não");
        Responder(t, "Peso líquido deve conter no mínimo 3 dígitos!", "OK");
        t.Executar("chave");
        Ver(t, "[Peso líquido: ]");
        Digitar(t, "Peso líquido", "36900");
        Tocar(t, "Foto do ticket");
        Tocar(t, "Enviar");
        Responder(t, "Você permiti a coleta da sua localização", "Sim");
        Responder(t, "Deseja realmente enviar essa transação?", "Sim");
        Ver(t, "Peso de descarga apontado com sucesso!");
        Ver(t, "=== VAgendamentos");
        Tocar(t, "barra 1");
        // Splitting on the status gives three parts only when it appears exactly twice, so a
        // second card now reads as concluded.
        VerQue(t, tela => tela.Split("DESCARGA CONCLUIDA").Length == 3);
        var transacao = Dados.Cargas[1].CargaTransacoes.Last();
        // The unloading is stored on the second load as type 2 with 36900, and its note carries
        // the coordinates the phone reported once location was allowed.
        Assert.Equal((2, 36900d), (transacao.TransacaoTipoId.Value, transacao.Quantidade.Value));
        Assert.Contains("Lat -22.9056 Lon -47.0608", transacao.Observacao);
    }

    [Fact]
    public async Task Arquivos_da_carga_abrem_e_vao_por_email()
    {
        var t = Cargas();
        // "ícone 4" opens the card's file list; tapping a file stores it under the cache folder,
        // shown with its size.
        Tocar(t, "ícone 4");
        Tocar(t, "nota_fiscal_103.pdf");
        Ver(t, "cache/nota_fiscal_103.pdf (42 bytes)");

        Tocar(t, "Enviar");
        // An address without a domain suffix is rejected and a blank one fails the empty check.
        // The accepted address is shown lowercased in the confirmation.
        Responder(t, "Digite o e-mail:", "joao@empresa");
        Responder(t, "Digite um e-mail válido!", "OK");
        Tocar(t, "Enviar");
        Responder(t, "Digite o e-mail:", "  ");
        Responder(t, "E-mail não pode ser vazio!", "OK");
        Tocar(t, "Enviar");
        Responder(t, "Digite o e-mail:", "Joao@Empresa.com.br");
        Responder(t, "Enviar arquivo para: joao@empresa.com.br", "Sim");
        Responder(t, "Seu arquivo foi enviado com sucesso", "OK");
        // Exactly one email reached the API, with subject "1" and the logged-in driver as sender.
        var email = Assert.Single(Dados.EmailsEnviados);
        Assert.Equal(("1", "joao.motorista@transportadora.example"), (email.Assunto, email.Remetente));

        // A failed send clears the busy overlay once its alert is closed.
        await PararApi();
        Tocar(t, "Enviar");
        Responder(t, "Digite o e-mail:", "joao@empresa.com.br");
        Responder(t, "Enviar arquivo para: joao@empresa.com.br", "Sim");
        Responder(t, "Ocorreu um erro ao enviar arquivo!", "OK");
        // VerQue polls for up to 15 s, allowing for the overlay to disappear some time after the
        // alert closes.
        VerQue(t, tela => !tela.Contains("Enviando arquivo, aguarde..."));
    }

    [Fact]
    public async Task GetAgendamentos_marca_cada_carga_pelas_regras()
    {
        // Only PessoaId is seeded; the view model is created and called outside any page.
        Iniciar(new() { ["PessoaId"] = 1 });
        var cargas = await new SolmeVo.ViewsModel.VMAgendamentos().GetAgendamentos();
        // Person 1 gets four loads, in id order.
        Assert.Equal(new[] { 101, 102, 103, 104 }, cargas.Select(c => c.Id));
        // Status 2 without unloading: no badge; "A DEFINIR" has no map.
        Assert.Equal((false, false, false), (cargas[0].ComDesc, cargas[0].SemDesc, cargas[0].MapaDescarga));
        // Status 5 without a type 2 transaction: unloading pending; 6 with one: done; 9 without: pending.
        Assert.Equal((false, true, true), (cargas[1].ComDesc, cargas[1].SemDesc, cargas[1].MapaDescarga));
        Assert.True(cargas[2].ComDesc);
        Assert.True(cargas[3].SemDesc);

        var semAutorizacao = cargas[0].CargaItem[0].CargaEmbarque[0];
        var integrado = cargas[0].CargaItem[0].CargaEmbarque[1];
        // The row without authorization hides EmbarqueVisible and raises EmbarqueNao, while the
        // integrated row sets both AutTrue and AutFalse.
        Assert.Equal((false, true), (semAutorizacao.EmbarqueVisible, semAutorizacao.EmbarqueNao));
        Assert.Equal((true, false, true), (integrado.EmbarqueVisible, integrado.AutTrue, integrado.AutFalse));
        // Two unweighed rows in one item disable the date; unweighed rows can be posted and mapped.
        Assert.All(cargas[0].CargaItem[0].CargaEmbarque, e => Assert.Equal((false, true, true, true), (e.EnableDt, e.EnableCarga, e.SemPeso, e.MapaCarga)));
        // Each row also carries its load's id and product.
        Assert.Equal((101, "SOJA EM GRÃOS"), (integrado.IdAgendamento, integrado.Produto));

        var pesado = cargas[1].CargaItem[0].CargaEmbarque[0];
        // Load 102's row already weighs 37500, so posting and its map are off, while the date and
        // authorization stay on.
        Assert.Equal((37500d, true, false, false, true, true), (pesado.QtdCarga, pesado.ComPeso, pesado.EnableCarga, pesado.MapaCarga, pesado.EnableDt, pesado.AutTrue));

        // With every row of an item weighed, each keeps the date enabled; a row with no place and
        // a transaction with no company still give the list.
        var item = Dados.Cargas[0].CargaItem[0];
        // The added third row has a place but no weight yet, and the added quantity 1 transaction
        // has no company; the asserts below show neither changes a row's 30000.
        item.CargaEmbarque.Add(new() { Id = 3, Empresa = item.CargaEmbarque[0].Empresa, Local = new() { Id = 12 } });
        Dados.Cargas[0].CargaTransacoes.Add(new() { TransacaoTipoId = 1, LocalId = 10, Quantidade = 1 });
        foreach (var e in item.CargaEmbarque)
            Dados.Cargas[0].CargaTransacoes.Add(new() { TransacaoTipoId = 1, LocalId = e.Local.Id, EmpresaId = e.Empresa.Id, Quantidade = 30000 });
        // A row whose place is null still yields the list, with weight 0 and no map.
        Dados.Cargas[1].CargaItem[0].CargaEmbarque[0].Local = null;
        cargas = await new SolmeVo.ViewsModel.VMAgendamentos().GetAgendamentos();
        Assert.All(cargas[0].CargaItem[0].CargaEmbarque, e => Assert.Equal((30000d, true, false), (e.QtdCarga, e.EnableDt, e.EnableCarga)));
        Assert.Equal((0d, false), (cargas[1].CargaItem[0].CargaEmbarque[0].QtdCarga, cargas[1].CargaItem[0].CargaEmbarque[0].MapaCarga));

        Iniciar(new() { ["PessoaId"] = 2 });
        // Person 2 has no loads, so the call returns an empty list.
        Assert.Empty(await new SolmeVo.ViewsModel.VMAgendamentos().GetAgendamentos());
    }

    [Fact]
    public void PAlert_mostra_o_conteudo_e_cada_botao_dispara_seu_evento()
    {
        var t = Iniciar();
        var eventos = new List<string>();
        // The popup is built and touched inside Invocar on the main thread, and only the collected
        // texts come back out.
        var textos = t.Principal.Invocar(() =>
        {
            var popup = new SolmeVo.Popups.PAlert();
            popup.NaoClicked += (s, e) => eventos.Add("Não");
            popup.SimClicked += (s, e) => eventos.Add("Sim");
            popup.OkClicked += (s, e) => eventos.Add("Ok");
            popup.FecharClicked += (s, e) => eventos.Add("Fechar");
            // With this flag combination only the Não and Sim buttons end up visible.
            popup.SetContent("Atenção", "Confirma o envio?", false, true, true, false);
            var elementos = Elementos(popup).ToList();
            // Every button is clicked, hidden ones included, so each event fires; the event list
            // follows the order of the visual tree.
            foreach (var b in elementos.OfType<Button>())
                ((IButtonController)b).SendClicked();
            // The close control is the popup's only Image; its tap command is run with its own
            // parameter.
            var fechar = elementos.OfType<Image>().Single().GestureRecognizers.OfType<TapGestureRecognizer>().Single();
            fechar.Command.Execute(fechar.CommandParameter);
            // Labels are filtered by their own visibility and buttons by Visivel, which also
            // checks every ancestor.
            return Elementos(popup).Where(e => e is not VisualElement v || v.IsVisible).OfType<Label>().Select(l => l.Text).ToList()
                .Concat(Elementos(popup).OfType<Button>().Where(b => Visivel(b)).Select(b => b.Text)).ToList();
        });
        Assert.Equal(new[] { "Atenção", "Confirma o envio?", "Não", "Sim" }, textos);
        Assert.Equal(new[] { "Não", "Sim", "Ok", "Fechar" }, eventos);
    }

    /// <summary>
    /// A preorder walk: the element first, then each visual child's subtree in turn.
    /// </summary>
    static IEnumerable<Element> Elementos(Element e) =>
        new[] { e }.Concat(((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().SelectMany(Elementos));

    /// <summary>
    /// The recursion climbs Parent until null, which counts as visible; any hidden VisualElement on
    /// the way makes the result false.
    /// </summary>
    static bool Visivel(Element e) => e == null || ((e is not VisualElement v || v.IsVisible) && Visivel(e.Parent));
}
