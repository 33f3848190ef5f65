/*
 * Records an unload weight for one RetCarga: the user photographs the ticket, types a weight, may
 * share location, and the result is posted through SDescarga. ItemTapped captures the photo,
 * shrinks it through ResizeImage and CompressImage into ImagemBytes, and shows a preview through
 * TicketDescarga. Enviar wraps ApontarDescarga in the Box and Actv busy flags. ApontarDescarga
 * checks the input and fills Imagem, Quantidade, Lat and Long, which TransacaoDescarga then copies
 * into a PostApp. So TransacaoDescarga relies on ApontarDescarga having run first, and a photo
 * must exist before anything is sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using MauiOrdens.Models;
using SolmeVo.Services;
using SolmeVo.Views;

using Microsoft.Maui.Graphics.Platform;
using SolmeVo;
using CommunityToolkit.Maui.Core;
using System.Runtime.CompilerServices;
namespace SolmeVo.ViewsModel
{
    public partial class VMDescarga : ObservableObject
    {
        /// <summary>
        /// The given RetCarga supplies Id, Local.Id and Empresa.Id to the posted PostApp, so Local
        /// and Empresa must be non-null by the time TransacaoDescarga runs.
        /// </summary>
        public VMDescarga(RetCarga retCarga)
        {
            CargaDetail = retCarga;
        }

        [ObservableProperty]
        RetCarga _cargaDetail;
        [ObservableProperty]
        public string _msgErro;
        [ObservableProperty]
        double _quantidade;
        /// <summary>
        /// Base64 text of the compressed JPEG in ImagemBytes, set by ApontarDescarga just before
        /// sending.
        /// </summary>
        [ObservableProperty]
        string _imagem;
        /// <summary>
        /// Lat and Long hold coordinates with a dot as decimal separator, or empty strings when no
        /// location was obtained.
        /// </summary>
        [ObservableProperty]
        string _lat;
        [ObservableProperty]
        string _long;
        [ObservableProperty]
        byte[] _imagemBytes;
        [ObservableProperty]
        bool _switch;
        /// <summary>
        /// Box and Actv are raised together by LoadingTrue and cleared by LoadingFalse, marking the
        /// send in progress.
        /// </summary>
        [ObservableProperty]
        bool _box;
        [ObservableProperty]
        bool _actv;
        /// <summary>
        /// Raw weight text typed by the user; ApontarDescarga parses it into Quantidade only after
        /// its digit checks pass.
        /// </summary>
        [ObservableProperty]
        string _pesoDescarga;

        ImageSource _ticketDescarga;

        /// <summary>
        /// The preview is written by hand, calling OnPropertyChanged so the bound image refreshes
        /// when a new photo is taken.
        /// </summary>
        public ImageSource TicketDescarga
        {
            get => _ticketDescarga;
            set
            {
                _ticketDescarga = value;
                OnPropertyChanged();
            }
        }

        SDescarga SDescarga = new SDescarga();

        /// <summary>
        /// Shows a fixed success toast of long duration and font size 20; the token source is never
        /// cancelled, so nothing cuts the toast short.
        /// </summary>
        public void Mensagem()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var text = "Peso de descarga apontado com sucesso!";
            var duration = ToastDuration.Long;
            var fontSize = 20;

            var toast = CommunityToolkit.Maui.Alerts.Toast.Make(text, duration, fontSize);

            toast.Show(cancellationTokenSource.Token);

        }

        private void VibrateStart()
        {
            // Random.Next excludes its upper bound, so Next(1, 2) always returns 1 and the
            // vibration lasts one second.
            var duration = TimeSpan.FromSeconds(Random.Shared.Next(1, 2));
            Vibration.Default.Vibrate(duration);
        }

        /// <summary>
        /// Only a positive Quantidade is posted; zero or less leaves without any message. Any
        /// exception, including one from a null Local or Empresa, ends in an alert.
        /// </summary>
        public async Task TransacaoDescarga()
        {
            try
            {
                PostApp descargaValidada = new PostApp();

                descargaValidada.Id = CargaDetail.Id;
                descargaValidada.LocalId = CargaDetail.Local.Id;
                descargaValidada.EmpresaId = CargaDetail.Empresa.Id;
                descargaValidada.Imagem = Imagem;
                descargaValidada.Quantidade = Quantidade;
                descargaValidada.Latitude = Lat;
                descargaValidada.Longitude = Long;
                // The user is taken from the stored "Cpf" preference, or an empty string if none
                // was saved.
                descargaValidada.Usuario = Preferences.Default.Get("Cpf", "");
                descargaValidada.ArquivoTipoId = 3;
                // Both dates are taken from the local clock at send time, so they differ by no
                // more than a few ticks.
                descargaValidada.DataDescarga = DateTime.Now;
                descargaValidada.DataEnvio = DateTime.Now;


                if (Quantidade > 0)
                {
                    var resposta = await SDescarga.Descarga(descargaValidada);

                    // A non-null reply counts as success: the modal page is closed, then the
                    // device vibrates and the toast appears.
                    if (resposta != null)
                    {
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                        VibrateStart();
                        Mensagem();
                        return;
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Atenção", "Erro ao registrar peso!", "OK");
                    }
                }
            }
            catch (Exception erro)
            {
                await Application.Current.MainPage.DisplayAlert("Atenção", "Erro: " + erro.Message, "OK");
            }
        }

        [Obsolete]
        public ICommand ItemTapped =>
            new Command(async () =>
            {



                try
                {
                    if (MediaPicker.Default.IsCaptureSupported)
                    {
                        // O sistema oferece suporte à captura de mídia.
                        // Continue a captura de foto...
                        try
                        {
                            var status = await Permissions.RequestAsync<Permissions.Camera>();

                            // Only Denied is handled; any other status goes on to capture. On a
                            // platform other than Android or iOS, Denied does nothing.
                            if (status == PermissionStatus.Denied)
                            {
                                if (Device.RuntimePlatform == "Android")
                                {
                                    await Application.Current.MainPage.DisplayAlert("Atenção", "Você precisa permitir que SolmeVo acesse sua câmera. \nVá em Configurações -> Aplicativos -> SolmeVo -> Permissões e permita acesso a câmera.", "Ok");
                                    return;
                                }
                                else if (Device.RuntimePlatform == "iOS")
                                {

                                    await Application.Current.MainPage.DisplayAlert("Atenção", "Você precisa permitir que SolmeVo acesse sua câmera. \nVá em Ajustes -> SolmeVo e permita acesso a câmera.", "Ok");
                                    return;

                                }
                            }
                            else
                            {
                                var photo = await MediaPicker.Default.CapturePhotoAsync();

                                if (photo != null)
                                {
                                    using var sourceStream = await photo.OpenReadAsync();


                                    MemoryStream ms = new MemoryStream();
                                    sourceStream.CopyTo(ms);
                                    // ImagemBytes is first set to the raw photo and then replaced
                                    // by the resized and compressed bytes, so listeners see two
                                    // changes.
                                    ImagemBytes = ms.ToArray();

                                    ImagemBytes = ResizeImage(ImagemBytes, 600, 600);

                                    // The preview reads the captured photo from a copy in memory,
                                    // so the file stream is disposed here.
                                    ImageSource photoImage = ImageSource.FromStream(() => { return new MemoryStream(ms.ToArray()); });

                                    TicketDescarga = photoImage;

                                }
                            }
                        }
                        catch (Exception neask)
                        {
                            // Failures during permission or capture, such as the user cancelling,
                            // end the command with no message.
                            return;
                        }
                    }
                }
                catch (Exception erro)
                {
                    await Application.Current.MainPage.DisplayAlert("Atenção", "Erro: " + erro.Message, "OK");
                }



            });


        [Obsolete]
        public byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            using var stream = new MemoryStream(imageData);

            // The stream is read with a PNG format hint. Resize with Stretch forces the image to
            // exactly width by height, e.g. 600 by 600, without keeping its aspect ratio.
            var originalImage = PlatformImage.FromStream(stream, ImageFormat.Png);

            originalImage = originalImage.Resize(width, height, ResizeMode.Stretch, false);
            var orientedImage = originalImage.Downsize(originalImage.Width, originalImage.Height, false);

            return CompressImage(orientedImage);
        }


        [RelayCommand]
        async void Enviar()
        {
            LoadingTrue();
            await ApontarDescarga();
            LoadingFalse();
        }

        public async Task ApontarDescarga()
        {
            try
            {
                // If the user declines or permission isn't granted, location stays null and empty
                // strings are sent instead of coordinates.
                Location location = null;

                // Location is read only after the user agrees and only if permission is already
                // granted; permission is checked here, not requested. The lookup uses medium
                // accuracy with a ten-second timeout.
                if (await Application.Current.MainPage.DisplayAlert("Localização", "Você permiti a coleta da sua localização e o envio dela junto com esta transação?", "Sim", "Não"))
                {
                    if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
                    {
                        var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                        CancellationTokenSource cts = new CancellationTokenSource();
                        location = await Geolocation.Default.GetLocationAsync(request, cts.Token);
                    }
                }

                // Only whole numbers are accepted: empty text or any dot or comma is refused, and
                // fewer than three characters is refused too. For example, "50" and "12.5" fail
                // while "1500" passes.
                if (string.IsNullOrEmpty(PesoDescarga) || PesoDescarga.Contains(".") || PesoDescarga.Contains(","))
                {
                    await Application.Current.MainPage.DisplayAlert("Atenção", "Peso líquido só deve conter números!", "OK");
                    return;
                }
                else if (PesoDescarga.Length < 3)
                {
                    await Application.Current.MainPage.DisplayAlert("Atenção", "Peso líquido deve conter no mínimo 3 dígitos!", "OK");
                    return;
                }

                if (ImagemBytes != null)
                {
                    Imagem = Convert.ToBase64String(ImagemBytes);
                    Quantidade = Convert.ToDouble(PesoDescarga);

                    // Replacing the comma turns output from a comma-decimal culture, such as
                    // -23,55, into -23.55.
                    string latitude = location != null ? location.Latitude.ToString().Replace(",", ".") : string.Empty;
                    string longitude = location != null ? location.Longitude.ToString().Replace(",", ".") : string.Empty;

                    Lat = latitude;
                    Long = longitude;

                    if (Quantidade == 0)
                    {
                        await Application.Current.MainPage.DisplayAlert("Atenção", "O campo peso deve ser preenchido!", "OK");
                        return;
                    }
                    else
                    {
                        if (await Application.Current.MainPage.DisplayAlert("Atenção", "Deseja realmente enviar essa transação?", "Sim", "Não"))
                        {
                            await TransacaoDescarga();
                        }
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Atenção", "E necessário uma foto do ticket de descarga!", "OK");
                    return;
                }
            }
            catch (Exception erro)
            {
                await Application.Current.MainPage.DisplayAlert("Atenção", "Erro: " + erro.Message, "OK");
            }

        }


        void LoadingTrue()
        {
            Box = true;
            Actv = true;
        }

        void LoadingFalse()
        {
            Box = false;
            Actv = false;
        }

        /// <summary>
        /// Encodes as JPEG starting at quality 0.7 and lowers it by 0.1 until the result is at most
        /// 600000 bytes. Once quality falls below 0.2, the last encoding is returned even if it is
        /// larger. Because float subtraction rounds, the final try is at about 0.2 or about 0.1.
        /// </summary>
        byte[] CompressImage(Microsoft.Maui.Graphics.IImage image)
        {
            var _image = image;

            float quality = 0.7f;
            byte[] bytes = null;

            while (true)
            {
                bytes = _image.AsBytes(ImageFormat.Jpeg, quality).ToArray();

                if (bytes.Length <= 600000)
                {
                    return bytes;
                }

                if (quality < 0.2f)
                {
                    break;
                }

                quality -= 0.1f;
            }
            return bytes;
        }


        /// <summary>
        /// Switching on sets the weight text to "0" and switching off clears it. "0" is shorter
        /// than three characters, so ApontarDescarga refuses it.
        /// </summary>
        public void Switch_Toggled(Object sender, ToggledEventArgs e)
        {
            Switch = e.Value;

            if (Switch)
            {
                PesoDescarga = "0";
            }
            else
            {
                PesoDescarga = "";
            }

        }
    }
}
