using System;

namespace Sony.MemoryCardManagementUtility.SxS.SxSAccess
{
    /// <summary>
    /// SxS登録情報取得クラス
    /// </summary>
    public class SxSRegisterInformation
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SxSRegisterInformation()
        {
            this.CommandReg = new SxSCommandRegister();
            this.ControlReg = new SxSControlRegister();
            this.ResponseReg = new SxSResponseRegister();
            this.StatusReg = new SxSStatusRegister();
            // The setter also disables the status register, overriding its own enabled default.
            this.IsEnabled = false;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="Data">バッファ</param>
        /// <param name="Size">サイズ</param>
        public SxSRegisterInformation(Byte[] Data, UInt32 Size = 2048)
        {
            this.CommandReg = new SxSCommandRegister();
            this.ControlReg = new SxSControlRegister();
            this.ResponseReg = new SxSResponseRegister();
            this.StatusReg = new SxSStatusRegister();
            this.SetData(Data, Size);
        }

        /// <summary>
        /// データセット
        /// </summary>
        /// <param name="Data">バッファ</param>
        /// <param name="Size">サイズ</param>
        public void SetData(Byte[] Data, UInt32 Size = 2048)
        {
            try
            {
                // Offsets 0x00, 0x10, 0x34 and 0x44 place each register inside the one block; the
                // order of these calls matters only because the status call is the one that can
                // throw.
                this.CommandReg.SetData(Data, Size, 0x00);
                this.ControlReg.SetData(Data, Size, 0x10);
                this.ResponseReg.SetData(Data, Size, 0x34);
                // The status block starts at byte 0x44 and four bytes are copied, so the buffer
                // must hold at least 0x48 (72) bytes or the copy throws and everything is marked
                // disabled.
                this.StatusReg.SetData(Data, Size, 0x44);
                // Reached only if every register accepted the buffer, so a throw in any one of
                // them leaves all four disabled rather than a partial mix.
                this.IsEnabled = true;
            }
            catch
            {
                // Any exception from a register, such as a null buffer or an offset past its end,
                // is swallowed here and turns into a disabled state.
                this.IsEnabled = false;
            }
        }

        /// <summary>
        /// 未サポート情報セット
        /// </summary>
        /// <param name="flag">情報</param>
        public void SetSupported(bool flag = false)
        {
            // Used to mark the whole block as unsupported; with the default of false every
            // register, including status, becomes disabled and the expire bit reads 0xff.
            this.IsEnabled = flag;
        }

        /// <summary>
        /// SxSコマンドレジスタを取得
        /// </summary>
        public SxSCommandRegister CommandReg { get; private set; }
        /// <summary>
        /// SxSコントロールレジスタを取得
        /// </summary>
        public SxSControlRegister ControlReg { get; private set; }
        /// <summary>
        /// SxSレスポンスレジスタを取得
        /// </summary>
        public SxSResponseRegister ResponseReg { get; private set; }
        /// <summary>
        /// SxSステータスレジスタを取得
        /// </summary>
        public SxSStatusRegister StatusReg { get; private set; }

        /// <summary>
        /// 情報を持っているか取得
        /// </summary>
        public bool IsEnabled
        {
            // True when any one register reports valid data, so after the setter stores false this
            // reads false only if every register holds false; callers get no signal when a single
            // register is missing.
            get
            {
                if (this.CommandReg.IsEnabled
                    || this.ControlReg.IsEnabled
                    || this.ResponseReg.IsEnabled
                    || this.StatusReg.IsEnabled)
                { return true; }
                return false;
            }
            // Writing fans the same value out to all four registers, which is the only way the
            // aggregate flag changes; there is no separate field behind it.
            private set
            {
                this.CommandReg.SetSupported(value);
                this.ControlReg.SetSupported(value);
                this.ResponseReg.SetSupported(value);
                this.StatusReg.SetSupported(value);
            }
        }
    }

    /// <summary>
    /// コマンドレジスタを取得します
    /// </summary>
    public class SxSCommandRegister
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SxSCommandRegister()
        {
            this.IsEnabled = false;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="Data">バッファ</param>
        /// <param name="Size">サイズ</param>
        /// <param name="Offset">オフセット</param>
        public SxSCommandRegister(Byte[] Data, UInt32 Size, UInt32 Offset)
        {
            this.SetData(Data, Size, Offset);
        }

        /// <summary>
        /// データセット
        /// </summary>
        /// <param name="Data">バッファ</param>
        /// <param name="Size">サイズ</param>
        /// <param name="Offset">オフセット</param>
        public void SetData(Byte[] Data, UInt32 Size, UInt32 Offset)
        {
            // No bytes are read for this register; any call, even with a null buffer, simply marks
            // it enabled.
            this.IsEnabled = true;
        }

        /// <summary>
        /// 未サポート情報セット
        /// </summary>
        /// <param name="flag">情報</param>
        public void SetSupported(bool flag = false)
        {
            this.IsEnabled = flag;
        }

        /// <summary>
        /// 情報を持っているか取得
        /// </summary>
        public bool IsEnabled { get; private set; }
    }

    /// <summary>
    /// レスポンスレジスタを取得します。
    /// </summary>
    public class SxSResponseRegister
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SxSResponseRegister()
        {
            this.IsEnabled = false;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="Data">バッファ</param>
        /// <param name="Size">サイズ</param>
        /// <param name="Offset">オフセット</param>
        public SxSResponseRegister(Byte[] Data, UInt32 Size, UInt32 Offset)
        {
            this.SetData(Data, Size, Offset);
        }

        /// <summary>
        /// データセット
        /// </summary>
        /// <param name="Data">バッファ</param>
        /// <param name="Size">サイズ</param>
        /// <param name="Offset">オフセット</param>
        public void SetData(Byte[] Data, UInt32 Size, UInt32 Offset)
        {
            // As with the command register, the buffer is ignored and the register is simply
            // marked enabled.
            this.IsEnabled = true;
        }

        /// <summary>
        /// 未サポート情報セット
        /// </summary>
        /// <param name="flag">情報</param>
        public void SetSupported(bool flag = false)
        {
            this.IsEnabled = flag;
        }

        /// <summary>
        /// 情報を持っているか取得
        /// </summary>
        public bool IsEnabled { get; private set; }
    }

    /// <summary>
    /// コントロールレジスタを取得します
    /// </summary>
    public class SxSControlRegister
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SxSControlRegister()
        {
            this.IsEnabled = false;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="Data">バッファ</param>
        /// <param name="Size">サイズ</param>
        /// <param name="Offset">オフセット</param>
        public SxSControlRegister(Byte[] Data, UInt32 Size, UInt32 Offset)
        {
            this.SetData(Data, Size, Offset);
        }

        /// <summary>
        /// データセット
        /// </summary>
        /// <param name="Data">バッファ</param>
        /// <param name="Size">サイズ</param>
        /// <param name="Offset">オフセット</param>
        public void SetData(Byte[] Data, UInt32 Size, UInt32 Offset)
        {
            // The buffer is ignored here too; the register is only marked enabled.
            this.IsEnabled = true;
        }

        /// <summary>
        /// 未サポート情報セット
        /// </summary>
        /// <param name="flag">情報</param>
        public void SetSupported(bool flag = false)
        {
            this.IsEnabled = flag;
        }

        /// <summary>
        /// 情報を持っているか取得
        /// </summary>
        public bool IsEnabled { get; private set; }
    }

    /// <summary>
    ///ステータスレジスタを取得します
    /// </summary>
    public class SxSStatusRegister
    {
        private Byte[] Buffer;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SxSStatusRegister()
        {
            // The status register starts enabled with four zero bytes, so a freshly built one
            // reports an expire bit of 0 before any data is set.
            this.Buffer = new Byte[4];
            this.IsEnabled = true;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="Data">バッファ</param>
        /// <param name="Size">サイズ</param>
        /// <param name="Offset">オフセット</param>
        public SxSStatusRegister(Byte[] Data, UInt32 Size, UInt32 Offset)
        {
            this.Buffer = new Byte[4];
            this.SetData(Data, Size, Offset);
        }

        /// <summary>
        /// データセット
        /// </summary>
        /// <param name="Data">バッファ</param>
        /// <param name="Size">サイズ</param>
        /// <param name="Offset">オフセット</param>
        public void SetData(Byte[] Data, UInt32 Size, UInt32 Offset)
        {
            // Size is not checked here; only the length of Data bounds the copy, and a short array
            // throws.
            Array.Copy(Data, Offset, this.Buffer, 0, 4);
            this.IsEnabled = true;
        }

        /// <summary>
        /// 未サポート情報セット
        /// </summary>
        /// <param name="flag">情報</param>
        public void SetSupported(bool flag = false)
        {
            this.IsEnabled = flag;
        }

        /// <summary>
        /// 情報を持っているか取得
        /// </summary>
        public bool IsEnabled { get; private set; }

        /// <summary>
        /// expire状態を取得
        /// </summary>
        public Byte ExpireBit
        {
            get
            {
                if (this.IsEnabled)
                {
                    // Only the lowest bit of the first status byte is returned, so the result is 0
                    // or 1; for example a first byte of 0x03 gives 1.
                    return (Byte)(Buffer[0] & 1);
                }
                // 0xff marks that no valid status is held, letting callers tell it apart from a
                // real 0 or 1.
                return 0xff;
            }
        }
    }
}
