/*
 * Four sealed classes each hold fixed long constants: every class exposes a public key, and
 * lKeysLC and KeysQA also hold an internal private key visible only inside the assembly. The
 * classes carry no other state or behaviour.
 */
namespace Sage.ClassConversion
{
    public sealed class lKeysLC
    {
        public const long PublicKey = 0x61AD;
        internal const long PrivateKey = 0xA435;

        public lKeysLC()
        {
        }
    }

    public sealed class lKeysA
    {
        public const long PublicKey = 0xC3A3;

        public lKeysA()
        {
        }
    }

    public sealed class lKeysB
    {
        public const long PublicKey = 0xB791;

        public lKeysB()
        {
        }
    }

    public sealed class KeysQA
    {
        public const long PublicKey = 0x7DE9;
        internal const long PrivateKey = 0x4DB9;

        public KeysQA()
        {
        }
    }
}
