/*
 * Defines the camera data used by the video preview. AvailRes describes one capture mode with its
 * size and frame rate, CameraSourceList pairs a camera name with its modes, and VideoView is the
 * control's code-behind.
 */
using BrisaVo.App.Logs;
using BrisaVo.App.Extensions;
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.Tools;
using ZENREVEX.Application.Views.Main;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrisaVo.App.VideoHandler;
using TouchlessLib;
using Application = System.Windows.Application;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace ZENREVEX.Application.Views;

public readonly struct AvailRes(string mode, int width, int height, double fps)
{
    public string Mode { get; } = mode;
    public int    Width { get; } = width;
    public int    Height { get; } = height;
    public double Fps { get; } = fps;

    /// <summary>
    /// Checks the argument rather than this instance. An empty or null Mode marks the placeholder
    /// mode of the no-camera entry, and a default struct counts as that placeholder too.
    /// </summary>
    public bool IsNone(AvailRes res)
    {
        return string.IsNullOrEmpty(res.Mode);
    }
}

public class CameraSourceList
{
    public string             Name { get; set; }
    public IList<AvailRes> AvailRes {  get; set; }
}

public partial class VideoView : UserControl
{
    public VideoView()
    {
        InitializeComponent();
        // Starts the preview image with the identity transform.
        ImgWebCam.RenderTransform = Transform.Identity;
    }
}
