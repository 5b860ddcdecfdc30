namespace MileDex.Model
{
    /// <summary>
    ///     Interface to enable implementers to set up their own notice provider, assuming a hard-coded string is not to your
    ///     liking.
    /// </summary>
    /// <remarks>legal notices are inserted as-is to a RichTextBox IN RAW XAML FORM.</remarks>
    public interface INoticeProvider
    {
        /// <summary>
        ///     Returns a string containing XAML legal notices to be dislpayed to the user.
        /// </summary>
        /// <returns>Notices in the form of well-formed xaml</returns>
        /// <remarks>legal notices are inserted as-is to a RichTextBox IN RAW XAML FORM.</remarks>
        /// <example>
        ///     var noticesXaml=
        ///     <![CDATA[
        /// <Section xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation" Foreground="White" 
        ///                 FontFamily="Verdana">
        ///     <Paragraph TextAlignment="Center" FontSize="16">
        ///         Legal Notice
        ///     </Paragraph>
        ///     <Paragraph/>
        ///     <Paragraph>
        ///     Use of this software constitutes acceptance of our terms of service. This software comes with 
        /// all the standard No Warranty and No Liability clauses.
        /// </Paragraph>
        /// </Section>
        /// ]]>
        /// When this is returned as the value of this method, it will result in the above formatting. This can be made complex.
        /// </example>
        string GetNotices();
    }
}
