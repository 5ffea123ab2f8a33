/*
 * Registers each XAML value converter with Autofac under its own class, so a converter is resolved
 * by asking for that exact type. With Autofac's default lifetime, each resolve creates a new
 * instance.
 */
using Autofac;

namespace Calrofen.OutlookPlugin.Converters
{
    /// <summary>
    /// <see cref="Module"/> implementation that holds instances of all XAML value converters.
    /// </summary>
    public class ConvertersModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterType<BrandImageConverter>().AsSelf();
            builder.RegisterType<DateTimeConverter>().AsSelf();
            builder.RegisterType<FileIconConverter>().AsSelf();
            builder.RegisterType<FileThumbnailConverter>().AsSelf();
            // Pins construction to the constructor that takes only LocalizedStrings, so Autofac
            // does not pick another overload.
            builder.RegisterType<FileLinkStatusConverter>().AsSelf().UsingConstructor(typeof (LocalizedStrings));
            builder.RegisterType<FileSizeConverter>().AsSelf();
            builder.RegisterType<ChangedByUserConverter>().AsSelf();
        }
    }
}
