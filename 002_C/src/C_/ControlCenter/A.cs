/*
 * Part of the shared static AppContext: a flag for the graphical interface, the flash box borrowed
 * from G, and two forms that are created on first access and returned again on each later access;
 * the alias lets code write A for AppContext.
 */
global using A = global::AppContext;
using System;
using n_EMesForm;
using n_VexLoaderForm;

//控制中心用到的程序全局对象: 是否图形界面, 提示框, 显示数值警告框, vex下载框
//与文本编辑器的 AppContext 是同一个类 (文本编辑器的部分在 005_CC32pypbIDE/src/UI/AppContext.cs)
public static partial class AppContext
{
    public static bool isGForm = true;

    //与图形界面共用一个提示框
    public static n_FlashForm.FlashForm FlashBox
    {
        get { return G.FlashBox; }
    }

    static EMesForm v_EMesBox;
    public static EMesForm EMesBox
    {
        get {
            if(v_EMesBox == null) {
                v_EMesBox = new EMesForm();
            }
            return v_EMesBox;
        }
    }

    static VexLoaderForm v_VexLoaderBox;
    public static VexLoaderForm VexLoaderBox
    {
        get {
            if(v_VexLoaderBox == null) {
                v_VexLoaderBox = new VexLoaderForm();
            }
            return v_VexLoaderBox;
        }
    }
}
