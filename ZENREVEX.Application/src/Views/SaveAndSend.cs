/*
 * Code-behind for the save-and-send view; the constructor only builds the layout declared in
 * SaveAndSend.xaml through InitializeComponent, and the behaviour lives in the view model.
 */
using BrisaVo.App.Logs;
using Newtonsoft.Json;
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.Views.Main;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace ZENREVEX.Application.Views;

/// <summary>
/// Interaction logic for SaveAndSend.xaml
/// </summary>
public partial class SaveAndSend
{
    public SaveAndSend()
    {
        InitializeComponent();
    }
}
