namespace MileDex.Model
{
    /// <summary>
    /// The legal notices of the libraries MileDex ships with, as the raw XAML section that
    /// NoticesControl puts into its RichTextBox.
    /// </summary>
    public class NoticeProvider : INoticeProvider
    {
        public string GetNotices()
        {
            return @"<Section xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" FontFamily=""Verdana"">
    <Paragraph TextAlignment=""Center"" FontSize=""16"">Legal Notices</Paragraph>
    <Paragraph>This software uses the following third-party components:</Paragraph>
    <Paragraph>MVVM Light Toolkit, MIT License.</Paragraph>
    <Paragraph>CommonServiceLocator, Microsoft Public License (MS-PL).</Paragraph>
    <Paragraph>Json.NET (Newtonsoft.Json), MIT License.</Paragraph>
    <Paragraph>Castle Core, Apache License 2.0.</Paragraph>
    <Paragraph>H.NotifyIcon, MIT License.</Paragraph>
    <Paragraph>This software comes with no warranty and no liability.</Paragraph>
</Section>";
        }
    }
}
