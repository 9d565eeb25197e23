/*
 * Declares file signatures for the FileSignatures library. Each class passes a four-byte signature
 * and a media type string to the FileFormat base constructor, which lets the library recognise
 * these formats from a file's leading bytes. The four Mach-O variants differ only in their
 * signature bytes and share one media type, so a match on any of them reports the same type.
 */
using FileSignatures;

namespace Obverel.Domain.Business.Attachments.Formats
{
    internal class Elf : FileFormat
    {
        public Elf() : base(new byte[]
        {
            0x7F, 0x45, 0x4c, 0x46,//ELF’
        }, "application/x-elf")
        {
        }
    }

    internal class JavaClass : FileFormat
    {
        /// <summary>
        /// This signature is written in decimal rather than hex, unlike the other classes, but it
        /// is still a four-byte array.
        /// </summary>
        public JavaClass() : base(new byte[]
                {
                202, 254, 186, 190

                }, "application/java-vm")
        {
        }
    }

    internal class MachO : FileFormat
    {
        public MachO() : base(new byte[]
        {
            0xFE, 0xED, 0xFA, 0xCE, // ‘þíúÎ’ - Mach-O binary (32-bit)
        }, "application/x-mach-binary")
        {
        }
    }

    internal class MachO64 : FileFormat
    {
        public MachO64() : base(new byte[]
        {
            0xFE, 0xED, 0xFA, 0xCF, // ‘þíúÏ’ - Mach-O binary (64-bit)
        }, "application/x-mach-binary")
        {
        }
    }

    internal class MachOLittleEndian : FileFormat
    {
        public MachOLittleEndian() : base(new byte[]
        {
            0xCE, 0xFA, 0xED, 0xFE, // ‘Îúíþ’ - Mach-O binary (32-bit, little endian)
        }, "application/x-mach-binary")
        {
        }
    }

    internal class MachOLittleEndian64 : FileFormat
    {
        public MachOLittleEndian64() : base(new byte[]
        {
            0xCF, 0xFA, 0xED, 0xFE, // ‘Ïúíþ’ - Mach-O binary (64-bit, little endian)
        }, "application/x-mach-binary")
        {
        }
    }
}
