/*
 * Keeps a driver's session checked while the shell is open. Timer schedules a dispatcher tick
 * after 10 seconds, and each tick posts VerificarValidade to the main thread. While IsRunning is
 * true, that method re-validates the stored CPF and code with SLogin.Logar, then calls Timer again
 * to schedule the next check. If any returned record is not validated, the app switches to the
 * login page with an expiry message and clears both flags, which stops the cycle.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MauiOrdens.Models;
using SolmeVo.Services;
using SolmeVo.Views;

namespace SolmeVo.ViewsModel
{
    public partial class VMShell : ObservableObject
    {
        SLogin SLogin = new SLogin();

        [ObservableProperty]
        bool isRunning = true;

        [ObservableProperty]
        bool atualizacao;

        public VMShell()
        {
        }

        IDispatcherTimer timer;

        /// <summary>
        /// Each call stops the previous timer, then creates and starts a new one that fires after
        /// 10 seconds. It repeats only when Atualizacao is true; every tick calls Timer again, so
        /// one timer runs at a time.
        /// </summary>
        public void Timer()
        {
            timer?.Stop();
            timer = Application.Current.Dispatcher.CreateTimer();
            timer.Interval = TimeSpan.FromSeconds(10);
            timer.Tick += (s, e) => OnTimerTick();
            timer.Start();

            if (Atualizacao)
            {
                timer.IsRepeating = true;
            }
            else
            {
                timer.IsRepeating = false;
            }
        }
        void OnTimerTick()
        {
            MainThread.BeginInvokeOnMainThread(VerificarValidade);
        }

        public async Task Validacao()
        {
            try
            {
                // Only MOTORISTA users are checked; any other user type passes through without a
                // request.
                if (Preferences.Default.Get("TipoUser", string.Empty) == "MOTORISTA")
                {
                    string Cpf = Preferences.Default.Get("Cpf", "0");
                    string tokenauth = Preferences.Default.Get("Codigo", "");
                    var result = await SLogin.Logar(Cpf, tokenauth);

                    if (result != null)
                    {
                        // One unvalidated entry is enough to end the session. A null result, for
                        // example after a network error, leaves the session as it is.
                        if (result.Any(c => c.Validado == false))
                        {
                            VLogin login = new VLogin();

                            login._msg = true;
                            login._msgErro = "Sua sessão expirou.";
                            Application.Current.MainPage = login;
                            // With IsRunning cleared, the next VerificarValidade skips both
                            // validation and rescheduling.
                            IsRunning = false;
                            Atualizacao = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Atenção", "Erro:" + ex.Message, "OK");
            }
        }

        /// <summary>
        /// The method is async void, so exceptions not caught here would surface on the
        /// synchronization context; the catch shows them as an alert instead.
        /// </summary>
        public async void VerificarValidade()
        {
            try
            {
                if (IsRunning)
                {

                    await Validacao();
                    Timer();
                }

            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Atenção", "Erro:" + ex.Message, "OK");
            }
        }
    }
}
