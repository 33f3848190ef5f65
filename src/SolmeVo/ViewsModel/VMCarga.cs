/*
 * Backs the load-weight screen for one CargaEmbarque: the user photographs the load ticket, types
 * the net weight and may share location, then the data is posted through SCarga. ItemTapped
 * captures and shrinks the photo into ImagemBytes and a preview. Enviar wraps ApontarCarga with
 * the loading flags. ApontarCarga validates the input, fills the bound fields and asks for
 * confirmation. TransacaoCarga copies those fields into a PostApp and sends it, so ApontarCarga
 * must set Imagem, Quantidade, Lat, Long and DataDescarga first, and a successful send closes the
 * modal page.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MauiOrdens.Models;
using SolmeVo.Services;
using System;
using System.Net.Http;
using System.Threading;
using System.Windows.Input;

namespace SolmeVo.ViewsModel
{
    public partial class VMCarga : ObservableObject
    {
        [ObservableProperty]
        private string msgErro;

        /// <summary>
        /// Parsed from PesoCarga in ApontarCarga and sent as the weight.
        /// </summary>
        [ObservableProperty]
        private double quantidade;

        [ObservableProperty]
        private DateTime dataDescarga;

        /// <summary>
        /// Holds ImagemBytes as Base64, set just before sending.
        /// </summary>
        [ObservableProperty]
        private string imagem;

        /// <summary>
        /// Lat and Long are sent as text with a dot decimal separator, or as empty strings when no
        /// location was obtained.
        /// </summary>
        [ObservableProperty]
        private string lat;

        [ObservableProperty]
        private string @long;

        /// <summary>
        /// Holds the resized and compressed JPEG; while it is null, ApontarCarga refuses to send.
        /// </summary>
        [ObservableProperty]
        private byte[] imagemBytes;

        /// <summary>
        /// Backing field for TicketCarga, which raises its own change notification instead of using
        /// the generator.
        /// </summary>
        private ImageSource ticketCarga;

        /// <summary>
        /// Box and Actv are true only while Enviar is running.
        /// </summary>
        [ObservableProperty]
        private bool box;

        [ObservableProperty]
        private bool actv;

        /// <summary>
        /// Mirrors Embarque.EnableDt and is set only in the constructor.
        /// </summary>
        [ObservableProperty]
        private bool previsaoDescarga;

        /// <summary>
        /// Raw weight text typed by the user; ApontarCarga requires at least three characters with
        /// no dot or comma.
        /// </summary>
        [ObservableProperty]
        private string pesoCarga;

        private TimeSpan horaAgendamento;

        private DateTime dataAgendamento;

        /// <summary>
        /// Unlike the generated properties, these two raise no change notification; ApontarCarga
        /// combines them into DataDescarga when Embarque.EnableDt is true.
        /// </summary>
        public TimeSpan HoraAgendamento
        {
            get { return horaAgendamento; }
            set { horaAgendamento = value; }
        }

        public DateTime DataAgendamento
        {
            get { return dataAgendamento; }
            set { dataAgendamento = value; }
        }

        public CargaEmbarque Embarque { get; }
        SCarga SCarga { get; set; } = new SCarga();

        public VMCarga(CargaEmbarque embarque)
        {
            Embarque = embarque;

            if (Embarque.EnableDt)
            {
                PrevisaoDescarga = true;
            }
            else
            {
                PrevisaoDescarga = false;
            }

            // The default time is one hour ahead of now, and the default date is today, read from
            // a second DateTime.Now.
            var defaultDescarga = DateTime.Now;
            defaultDescarga = defaultDescarga.AddHours(1);
            HoraAgendamento = defaultDescarga.TimeOfDay;
            defaultDescarga = DateTime.Now;
            DataAgendamento = defaultDescarga.Date;
        }

        private void VibrateStart()
        {
            // Random.Next has an exclusive upper bound, so Next(1, 2) returns 1 and the vibration
            // lasts one second.
            var duration = TimeSpan.FromSeconds(Random.Shared.Next(1, 2));
            Vibration.Default.Vibrate(duration);
        }

        public void Mensagem()
        {
            // The token source is not cancelled here, so the toast runs for its full long
            // duration.
            var cancellationTokenSource = new CancellationTokenSource();
            string text = "Peso de carga apontado com sucesso!";
            ToastDuration duration = ToastDuration.Long;
            double fontSize = 20;
            var toast = Toast.Make(text, duration, fontSize);
            toast.Show(cancellationTokenSource.Token);
        }

        public async Task TransacaoCarga()
        {
            try
            {
                // Usuario comes from the Cpf preference, or is empty if it was never stored;
                // DataEnvio is the moment of sending.
                PostApp postTransacao = new()
                {
                    Id = Embarque.IdAgendamento,
                    LocalId = Embarque.Local.Id,
                    EmpresaId = Embarque.Empresa.Id,
                    Imagem = Imagem,
                    Quantidade = Quantidade,
                    Latitude = Lat,
                    Longitude = Long,
                    Usuario = Preferences.Default.Get<string>("Cpf", ""),
                    ArquivoTipoId = 2,
                    DataDescarga = DataDescarga,
                    DataEnvio = DateTime.Now
                };

                // A quantity of zero or less sends nothing and shows no message; ApontarCarga
                // already rejects zero before calling.
                if (Quantidade > 0)
                {
                    var grava = await SCarga.Carga(postTransacao);

                    if (grava != null)
                    {
                        
                        // The modal is closed before the vibration and toast, so that feedback
                        // appears over the page underneath.
                        await App.Current.MainPage.Navigation.PopModalAsync(); //Vou fechar o modal, para não pegar essa tela caso o usuário tente atualizar os insumos dentro do filtro
                        VibrateStart();
                        Mensagem();
                        return;
                    }
                    else
                    {
                        // SCarga has already shown its own alert for a failed status, so the user
                        // sees that alert and then this one.
                        await App.Current.MainPage.DisplayAlert("Atenção", "Erro ao registrar peso", "OK");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions rethrown by SCarga, such as a failed connection, end up here and show
                // their message.
                await App.Current.MainPage.DisplayAlert("Atenção", "Erro: " + ex.Message, "OK");
                return;
            }
        }

        public ImageSource TicketCarga
        {
            get { return ticketCarga; }
            set
            {
                ticketCarga = value;
                OnPropertyChanged(nameof(TicketCarga));
            }
        }

        [Obsolete]
        public ICommand ItemTapped
        {
            get
            {
                // Each read of the property builds a new Command around the same capture logic.
                return new Command(async () =>
                {
                    try
                    {
                        if (MediaPicker.Default.IsCaptureSupported) //verifica se o dispositivo suporta foto
                        {
                            try
                            {
                                var status = await Permissions.RequestAsync<Permissions.Camera>();

                                // Only Denied stops here, and only on Android or iOS; any other
                                // status goes on to capture.
                                if (status == PermissionStatus.Denied)
                                {
                                    if (Device.RuntimePlatform == "Android")
                                    {

                                        await App.Current.MainPage.DisplayAlert("Atenção", "Você precisa permitir que SolmeVo acesse sua câmera. \nVá em Configurações -> Aplicativos -> SolmeVo -> Permissões e permita acesso a câmera.", "Ok");
                                        return;
                                    }


                                    else if (Device.RuntimePlatform == "iOS")
                                    {
                                        await App.Current.MainPage.DisplayAlert("Atenção", "Você precisa permitir que SolmeVo acesse sua câmera. \nVá em Ajustes -> SolmeVo e permita acesso a câmera.", "Ok");
                                        return;
                                    }
                                }
                                else
                                {
                                    var photo = await MediaPicker.Default.CapturePhotoAsync();

                                    if (photo != null)
                                    {
                                        // ImagemBytes keeps the resized copy, while the preview
                                        // below is built from ms, which holds the capture as
                                        // taken.
                                        using var sourceStream = await photo.OpenReadAsync();
                                        var ms = new MemoryStream();
                                        sourceStream.CopyTo(ms);
                                        ImagemBytes = ms.ToArray();
                                        ImagemBytes = ResizeImage(ImagemBytes, 600, 600);
                                        // The preview reads the captured photo from a copy in
                                        // memory, so the file stream can be closed.
                                        var image = ImageSource.FromStream(() => new MemoryStream(ms.ToArray()));
                                        TicketCarga = image;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                //Se o usuário chamar a câmera e não tirar a foto irá cair nesse erro, não faz nada no caso.
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        await App.Current.MainPage.DisplayAlert("Atenção", "Erro: " + ex.Message, "OK");
                    }
                }
                );
            }
        }

        [Obsolete]
        public byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            using (MemoryStream data = new MemoryStream(imageData))
            {
                // The bytes are loaded with a PNG format hint, then stretched to exactly width by
                // height without keeping the aspect ratio, so a 1200x1600 photo becomes 600x600.
                var image = Microsoft.Maui.Graphics.Platform.PlatformImage.FromStream(data, Microsoft.Maui.Graphics.ImageFormat.Png);

                image = image.Resize(width, height, Microsoft.Maui.Graphics.ResizeMode.Stretch, false);


                // Downsize is given the image's own size, then CompressImage turns the result into
                // JPEG bytes.
                var newSource = image.Downsize(image.Width, image.Height);



                return CompressImage(newSource);
            }
        }


        /// <summary>
        /// The RelayCommand attribute generates EnviarCommand; async void lets that command call
        /// the method without awaiting it.
        /// </summary>
        [RelayCommand]
        private async void Enviar()
        {
            // ApontarCarga catches its own exceptions, so LoadingFalse is reached after each
            // ordinary return.
            LoadingTrue();            
            await ApontarCarga();
            LoadingFalse();
        }

        public async Task ApontarCarga()
        {
            try
            {
                // Stays null when location is refused or denied, so empty strings are sent
                // instead of coordinates.
                Location location = null;
                // Location is asked for before validation, so this prompt appears even if the
                // weight is later rejected.
                var confirma = await App.Current.MainPage.DisplayAlert("Localização", "Você permiti a coleta da sua localização e o envio dela junto com esta transação?", "Sim", "Não");
                if (confirma == true)
                {
                    var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                    var cts = new CancellationTokenSource();

                    // The permission is only checked here, not requested, so without an earlier
                    // grant the location stays null; the lookup waits up to ten seconds at medium
                    // accuracy.
                    var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                    if (status == PermissionStatus.Granted)
                        location = await Geolocation.GetLocationAsync(request, cts.Token);
                }

                if (string.IsNullOrEmpty(PesoCarga) || PesoCarga.Contains(".") || PesoCarga.Contains(","))
                {
                    await App.Current.MainPage.DisplayAlert("Atenção", "Peso líquido só deve conter números!", "OK");

                    return;
                }
                else if (PesoCarga.Length < 3)
                {
                    await App.Current.MainPage.DisplayAlert("Atenção", "Peso líquido deve conter no mínimo 3 dígitos!", "OK");

                    return;
                }

                if (ImagemBytes != null)
                {

                    if (Embarque.EnableDt == true)
                    {                        
                        // The date is formatted as text and parsed back at midnight, then the
                        // chosen time is added: today at 00:00 plus 14:30 gives today at 14:30.
                        DataDescarga = DateTime.Parse($"{DataAgendamento.Date}").Add(HoraAgendamento);
                    }
                    else
                    {
                        DataDescarga = DateTime.MinValue;
                    }
                    Imagem = Convert.ToBase64String(ImagemBytes);
                    // Conversion uses the current culture; the digits-only check keeps separators
                    // out of the text.
                    Quantidade = Convert.ToDouble(PesoCarga);

                    // Replacing the comma gives a dot decimal separator on any device culture, so
                    // -23,55 becomes -23.55.
                    string lat = location != null ? location.Latitude.ToString().Replace(",", ".") : string.Empty;
                    string lon = location != null ? location.Longitude.ToString().Replace(",", ".") : string.Empty;

                    Lat = lat;
                    Long = lon;

                    // Input such as 000 passes the digit checks but converts to 0; when EnableDt
                    // is false, DataDescarga is MinValue, so the first message is shown.
                    if (Quantidade == 0)
                    {
                        if (DataDescarga <= DateTime.Now)
                        {
                            await App.Current.MainPage.DisplayAlert("Atenção", "O campo peso deve ser preenchido e data de descarga deve ser maior que data e hora atual!", "OK");
                            return;
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert("Atenção", "O campo peso deve ser preenchido!", "OK");
                            return;
                        }


                    }

                    // Answering No leaves the fields set but sends nothing.
                    var enviar = await App.Current.MainPage.DisplayAlert("Atenção", "Deseja realmente enviar essa transação?", "Sim", "Não");
                    if (enviar == false)
                        return;

                    await TransacaoCarga();
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("Atenção", "E necessário uma foto do ticket de carga!", "OK");
                    return;
                }
            }
            catch (Exception ex)
            {
                await App.Current.MainPage.DisplayAlert("Atenção", "Erro: " + ex.Message, "OK");
                return;
            }
        }

        private void LoadingTrue()
        {
            Box = true;
            Actv = true;
        }

        private void LoadingFalse()
        {
            Box = false;
            Actv = false;
        }

        /// <summary>
        /// Encodes as JPEG starting at quality 0.7 and lowers it by 0.1 until the result is at most
        /// 600000 bytes or the quality falls below 0.2; the chosen quality is then encoded once
        /// more for the return value.
        /// </summary>
        private byte[] CompressImage(Microsoft.Maui.Graphics.IImage image)
        {
            float quality = 0.7f;

            while (true)
            {
                var b = image.AsBytes(Microsoft.Maui.Graphics.ImageFormat.Jpeg, quality);

                // If 0.7 gives 800000 bytes and 0.6 gives 550000, the loop stops at 0.6.
                if (b.Length <= (600000))
                {
                    break;
                }

                if (quality < 0.2f)
                {
                    break;
                }

                quality -= 0.1f;
            }


            return image.AsBytes(Microsoft.Maui.Graphics.ImageFormat.Jpeg, quality);
        }

    }
}
