/*
 * Turns diagram objects into saved text and prepares the shared controller table. Every saved line
 * has the form "//[tag] value," followed by a newline. SaveConfig picks one block layout by the
 * object's runtime type. SaveInsLink writes a separate block holding an instruction's links to
 * other instructions by name. ClearControlList rebuilds the static ControlList, ControlNumber and
 * isVmProgram and sets each object's ChipIndex. SetErrorMes records an error in static fields that
 * other members of this partial class share.
 */
using System;
using System.Windows.Forms;
using n_OS;

namespace n_GUIcoder {
	public static partial class GUIcoder{

		/// <summary>
		/// The first matching type test picks the block; an object that matches none of the
		/// branches, including a MyIns subtype not listed below, makes the method return null.
		/// </summary>
		public static String SaveConfig(n_MyObject.MyObject o){

			String s="";

			if(o is n_GNote.GNote){
				n_GNote.GNote gt=(n_GNote.GNote) o;
				s+="//[描述],\n";
				s+="//[名称] "+gt.Name+",\n";
				if(o.GroupMes!=null){
					s+="//[分组] "+o.GroupMes+",\n";
				}
				s+="//[坐标] X = "+gt.SX+",\n";
				s+="//[坐标] Y = "+gt.SY+",\n";
				s+="//[尺寸] Width = "+gt.Width+",\n";
				s+="//[参数],\n";
				// A multi-line Value is stored one line at a time between the "[参数]" and "[参数结束]"
				// markers. For example "a\nb" becomes "//a," and "//b,", each on its own line; an
				// empty Value writes only the two markers.
				if(gt.Value!=""){
					String[] sa=gt.Value.Split('\n');
					for(int i=0;i<sa.Length;i++){
						s=s+"//"+sa[i]+",\n";
					}
				}
				s+="//[参数结束],\n";
				s+="//[描述结束],\n";
				return s;
			} else if(o is n_HardModule.HardModule){
				n_HardModule.HardModule hm=(n_HardModule.HardModule)o;


				// sEvent starts as null. C# treats a null operand as empty in string
				// concatenation, so the first append yields just the new text. If no entry is
				// kept, sEvent stays null and appending it later adds nothing.
				String sEvent=null;
				// Each entry is read as an array whose element 0 is the bound value and element 2
				// is the label written before the arrow. Entries with an empty element 0 are
				// skipped; for example {"x", _, "evt"} gives "//[事件] evt -> x,".
				for(int i=0;i<hm.EventList.Length;i++){
					if(hm.EventList[i][0]!=""){
						sEvent=sEvent+"//[事件] "+hm.EventList[i][2]+" -> "+hm.EventList[i][0]+",\n";
					}
				}

				String sVar=null;
				for(int i=0;i<hm.VarList.Length;i++){
					if(hm.VarList[i][0]!=""){
						sVar=sVar+"//[参数] "+hm.VarList[i][2]+" = "+hm.VarList[i][0]+",\n";
					}
				}

				String sLink=null;
				for(int i=0;i<hm.LinkInterfaceList.Length;i++){
					if(hm.LinkInterfaceList[i][0]!=""){
						sLink=sLink+"//[接口] "+hm.LinkInterfaceList[i][2]+" -> "+hm.LinkInterfaceList[i][0]+",\n";
					}
				}

				s+="//[组件],\n";
				s+="//[组件路径] "+hm.MacroFilePathPart+",\n";
				s+="//[名称] "+hm.Name+",\n";
				if(o.GroupMes!=null){
					s+="//[分组] "+o.GroupMes+",\n";
				}
				s+="//[语言] "+hm.Language+",\n";

				if(hm.PackOwner!=null)s+="//[封包] "+hm.PackOwner+",\n";

				// The event, parameter and interface lines are built beforehand and spliced in
				// here, after the name, group, language and pack lines.
				s+=sEvent;
				s+=sVar;
				s+=sLink;

				if(hm.ExtendValue!=""){
					s+="//[扩展参数] "+hm.ExtendValue+",\n";
				}
				if(hm.ExtendValue1!=""){
					s+="//[扩展参数1] "+hm.ExtendValue1+",\n";
				}
				s+="//[坐标] X = "+hm.SX+",\n";
				s+="//[坐标] Y = "+hm.SY+",\n";

				// Only modules whose ImageName is "SYS_PADSHAP" save Width and Height; every other
				// module saves just its position.
				if(hm.ImageName=="SYS_PADSHAP"){//是图挥板，保存尺寸信息
					s+="//[尺寸] Width = "+hm.Width+",\n";
					s+="//[尺寸] Height = "+hm.Height+",\n";
				}

				s+="//[角度] "+hm.Angle+",\n";
				s+="//[翻转] "+hm.SwapPort+",\n";


				// The simulation line and any sprite lines are written only when an initial target
				// exists. The "[仿真M]" line also requires the running target to be a SimModule.
				if(hm.InitTargetSObject!=null){//保存目标精灵信息
					s+="//[仿真] "+hm.SimMidX+","+hm.SimMidY+","+hm.SimAngle+","+hm.SimVisible+","+hm.SimWidth+","+hm.SimHeight+",\n";

					if(hm.InitTargetSObject is n_Sprite.Sprite){//初始值目标元素
						n_Sprite.Sprite sprite=(n_Sprite.Sprite)hm.InitTargetSObject;
						// The sprite's image list, offsets with angle, and NotHitList each get
						// their own line, always in this order.
						s+="//[S_Image] "+(sprite.GetImagePathList())+",\n";
						s+="//[S_Value] "+sprite.RolX+","+sprite.RolY+","+sprite.imgAngle+",\n";
						s+="//[S_NotHit] "+sprite.NotHitList+",\n";
					}

					if(hm.TargetSObject is n_SimModule.SimModule){//运行目标元素
						n_SimModule.SimModule m=(n_SimModule.SimModule)hm.TargetSObject;
						s+="//[仿真M] "+hm.SimSwapPin+","+hm.SimStartPower+","+hm.SimSpeedDown+","+hm.SimInertia+",\n";
					}

				}

				// The bound-key list is written for every module, including those with no
				// simulation target.
				s+="//[键值] "+hm.GetBindKeyList()+",\n";

				s+="//[组件结束],\n";
				return s;

			}else if(o is n_GVar.GVar){
				n_GVar.GVar gv=(n_GVar.GVar) o;
				s+="//[变量],\n";
				s+="//[名称] "+gv.Name+",\n";
				if(o.GroupMes!=null){
					s+="//[分组] "+o.GroupMes+",\n";
				}
				s+="//[常量] "+gv.isConst+",\n";
				s+="//[类型] "+gv.VarType+",\n";
				s+="//[存储] "+gv.StoreType+",\n";

				s+="//[参数],\n";
				if(gv.Value!=""){
					String[] sa=gv.Value.Split('\n');
					for(int i=0;i<sa.Length;i++){
						s=s+"//"+sa[i]+",\n";
					}
				}
				s+="//[参数结束],\n";

				s+="//[坐标] X = "+gv.SX+",\n";
				s+="//[坐标] Y = "+gv.SY+",\n";

				// Both bitmap and font variables store their size in the BitmapWidth and
				// BitmapHeight fields.
				if(gv.VarType=="bitmap"){
					s+="//[尺寸] Width = "+gv.BitmapWidth+",\n";
					s+="//[尺寸] Height = "+gv.BitmapHeight+",\n";
				}
				if(gv.VarType=="font"){
					s+="//[尺寸] Width = "+gv.BitmapWidth+",\n";
					s+="//[尺寸] Height = "+gv.BitmapHeight+",\n";
				}
				s+="//[变量结束],\n";

				return s;
			}else if(o is n_MyIns.MyIns){
				n_MyIns.MyIns gi=(n_MyIns.MyIns)o;

				// Each instruction type writes its own open and close tag pair around shared lines
				// for name, optional group, X, Y and angle. Types that carry an expression also
				// write MyEXP.Get() under "[参数]".
				if(gi is n_ForeverIns.ForeverIns){
					n_ForeverIns.ForeverIns gw=(n_ForeverIns.ForeverIns) gi;
					s+="//[ForeverIns],\n";
					s+="//[名称] "+gw.Name+",\n";
					if(o.GroupMes!=null){
						s+="//[分组] "+o.GroupMes+",\n";
					}

					s+="//[坐标] X = "+gw.SX+",\n";
					s+="//[坐标] Y = "+gw.SY+",\n";
					s+="//[角度] "+gw.Angle+",\n";

					s+="//[/ForeverIns],\n";
					return s;

				} else if(gi is n_LoopIns.LoopIns){
					n_LoopIns.LoopIns gw=(n_LoopIns.LoopIns) gi;
					s+="//[LoopIns],\n";
					s+="//[名称] "+gw.Name+",\n";
					if(o.GroupMes!=null){
						s+="//[分组] "+o.GroupMes+",\n";
					}

					s+="//[参数] "+gw.MyEXP.Get()+",\n";

					s+="//[坐标] X = "+gw.SX+",\n";
					s+="//[坐标] Y = "+gw.SY+",\n";
					s+="//[角度] "+gw.Angle+",\n";

					s+="//[/LoopIns],\n";
					return s;

				} else if(gi is n_ExtIns.ExtIns){
					n_ExtIns.ExtIns gw=(n_ExtIns.ExtIns) gi;
					s+="//[ExtIns],\n";
					s+="//[名称] "+gw.Name+",\n";
					if(o.GroupMes!=null){
						s+="//[分组] "+o.GroupMes+",\n";
					}

					s+="//[参数] "+gw.MyEXP.Get()+",\n";

					s+="//[顺序] "+gw.ShunXu+",\n";

					s+="//[坐标] X = "+gw.SX+",\n";
					s+="//[坐标] Y = "+gw.SY+",\n";
					s+="//[角度] "+gw.Angle+",\n";

					s+="//[/ExtIns],\n";
					return s;

				} else if(gi is n_WhileIns.WhileIns){
					n_WhileIns.WhileIns gw=(n_WhileIns.WhileIns) gi;
					s+="//[IfIns],\n";
					s+="//[名称] "+gw.Name+",\n";
					if(o.GroupMes!=null){
						s+="//[分组] "+o.GroupMes+",\n";
					}
					s+="//[参数] "+gw.MyEXP.Get()+",\n";

					s+="//[坐标] X = "+gw.SX+",\n";
					s+="//[坐标] Y = "+gw.SY+",\n";
					s+="//[角度] "+gw.Angle+",\n";

					s+="//[/IfIns],\n";
					return s;

				} else if(gi is n_IfElseIns.IfElseIns){
					n_IfElseIns.IfElseIns gw=(n_IfElseIns.IfElseIns) gi;
					s+="//[IfElseIns],\n";
					s+="//[名称] "+gw.Name+",\n";
					if(o.GroupMes!=null){
						s+="//[分组] "+o.GroupMes+",\n";
					}
					s+="//[参数] "+gw.MyEXP.Get()+",\n";

					s+="//[坐标] X = "+gw.SX+",\n";
					s+="//[坐标] Y = "+gw.SY+",\n";
					s+="//[角度] "+gw.Angle+",\n";

					s+="//[/IfElseIns],\n";
					return s;

				} else if(gi is n_ElseIns.ElseIns){
					n_ElseIns.ElseIns gw=(n_ElseIns.ElseIns) gi;
					s+="//[ElseIns],\n";
					s+="//[名称] "+gw.Name+",\n";
					if(o.GroupMes!=null){
						s+="//[分组] "+o.GroupMes+",\n";
					}

					s+="//[坐标] X = "+gw.SX+",\n";
					s+="//[坐标] Y = "+gw.SY+",\n";
					s+="//[角度] "+gw.Angle+",\n";

					s+="//[/ElseIns],\n";
					return s;

				} else if(gi is n_CondiEndIns.CondiEndIns){
					n_CondiEndIns.CondiEndIns gw=(n_CondiEndIns.CondiEndIns) gi;
					s+="//[CondiEndIns],\n";
					s+="//[名称] "+gw.Name+",\n";
					if(o.GroupMes!=null){
						s+="//[分组] "+o.GroupMes+",\n";
					}

					s+="//[坐标] X = "+gw.SX+",\n";
					s+="//[坐标] Y = "+gw.SY+",\n";
					s+="//[角度] "+gw.Angle+",\n";

					s+="//[/CondiEndIns],\n";
					return s;

				} else if(gi is n_WaitIns.WaitIns){
					n_WaitIns.WaitIns gw=(n_WaitIns.WaitIns) gi;
					s+="//[WaitIns],\n";
					s+="//[名称] "+gw.Name+",\n";
					if(o.GroupMes!=null){
						s+="//[分组] "+o.GroupMes+",\n";
					}
					s+="//[参数] "+gw.MyEXP.Get()+",\n";

					s+="//[坐标] X = "+gw.SX+",\n";
					s+="//[坐标] Y = "+gw.SY+",\n";
					s+="//[角度] "+gw.Angle+",\n";

					s+="//[/WaitIns],\n";
					return s;

				} else if(gi is n_EventIns.EventIns){
					n_EventIns.EventIns gw=(n_EventIns.EventIns) gi;
					s+="//[EventIns],\n";
					s+="//[名称] "+gw.Name+",\n";
					if(o.GroupMes!=null){
						s+="//[分组] "+o.GroupMes+",\n";
					}
					// An event instruction stores EventEntry in place of an expression, and also
					// stores its ShowFollow flag.
					s+="//[参数] "+gw.EventEntry+",\n";

					s+="//[坐标] X = "+gw.SX+",\n";
					s+="//[坐标] Y = "+gw.SY+",\n";
					s+="//[角度] "+gw.Angle+",\n";
					s+="//[展开] "+gw.ShowFollow+",\n";

					s+="//[/EventIns],\n";
					return s;

				} else if(gi is n_UserFunctionIns.UserFunctionIns){
					n_UserFunctionIns.UserFunctionIns gw=(n_UserFunctionIns.UserFunctionIns) gi;
					s+="//[UserFunctionIns],\n";
					s+="//[名称] "+gw.Name+",\n";
					if(o.GroupMes!=null){
						s+="//[分组] "+o.GroupMes+",\n";
					}
					// The else belongs to the inner if. Event-type user functions with no Target
					// write the literal text "null", and non-event user functions write no mapping
					// line at all.
					if(gw.isEvent)
						if(gw.Target!=null)
							s+="//[映射] "+gw.Target.Name+",\n";
						else
							s+="//[映射] null,\n";
					s+="//[参数] "+gw.UserName+",\n";

					s+="//[坐标] X = "+gw.SX+",\n";
					s+="//[坐标] Y = "+gw.SY+",\n";
					s+="//[角度] "+gw.Angle+",\n";
					s+="//[展开] "+gw.ShowFollow+",\n";

					s+="//[/UserFunctionIns],\n";
					return s;

				} else if(gi is n_FuncIns.FuncIns){
					n_FuncIns.FuncIns gw=(n_FuncIns.FuncIns) gi;
					s+="//[FuncIns],\n";
					s+="//[名称] "+gw.Name+",\n";
					if(o.GroupMes!=null){
						s+="//[分组] "+o.GroupMes+",\n";
					}
					s+="//[参数] "+gw.MyEXP.Get()+",\n";

					s+="//[坐标] X = "+gw.SX+",\n";
					s+="//[坐标] Y = "+gw.SY+",\n";
					s+="//[角度] "+gw.Angle+",\n";

					s+="//[/FuncIns],\n";
					return s;

				}
			}
			return null;
		}

		/// <summary>
		/// The type checks here are separate ifs, not else-ifs, so an object matching several types
		/// gets one line for each. s starts as null, so an instruction with no links of any kind
		/// returns null.
		/// </summary>
		public static String SaveInsLink(n_MyIns.MyIns mi){
			String s=null;
			if(mi.PreIns!=null){
				s+="//[指令链接] "+mi.Name+" PreIns -> "+mi.PreIns.Name+",\n";
			}
			if(mi.NextIns!=null){
				s+="//[指令链接] "+mi.Name+" NextIns -> "+mi.NextIns.Name+",\n";
			}

			if(mi is n_EventIns.EventIns){
				n_EventIns.EventIns ie=(n_EventIns.EventIns)mi;
				// Structured instructions also record their link to the closing instruction
				// through InsEnd, identified by name.
				s+="//[Event结构链接] "+mi.Name+" CondiEnd -> "+ie.InsEnd.Name+",\n";
			}
			if(mi is n_UserFunctionIns.UserFunctionIns){
				n_UserFunctionIns.UserFunctionIns ie=(n_UserFunctionIns.UserFunctionIns)mi;
				s+="//[UserFunction结构链接] "+mi.Name+" CondiEnd -> "+ie.InsEnd.Name+",\n";
			}
			if(mi is n_ForeverIns.ForeverIns){
				n_ForeverIns.ForeverIns ie=(n_ForeverIns.ForeverIns)mi;
				s+="//[Forever结构链接] "+mi.Name+" CondiEnd -> "+ie.InsEnd.Name+",\n";
			}
			if(mi is n_LoopIns.LoopIns){
				n_LoopIns.LoopIns ie=(n_LoopIns.LoopIns)mi;
				s+="//[Loop结构链接] "+mi.Name+" CondiEnd -> "+ie.InsEnd.Name+",\n";
			}
			if(mi is n_ExtIns.ExtIns){
				n_ExtIns.ExtIns ie=(n_ExtIns.ExtIns)mi;
				s+="//[Ext结构链接] "+mi.Name+" CondiEnd -> "+ie.InsEnd.Name+",\n";
			}
			if(mi is n_WhileIns.WhileIns){
				n_WhileIns.WhileIns ie=(n_WhileIns.WhileIns)mi;
				s+="//[While结构链接] "+mi.Name+" CondiEnd -> "+ie.InsEnd.Name+",\n";
			}
			if(mi is n_IfElseIns.IfElseIns){
				n_IfElseIns.IfElseIns ie=(n_IfElseIns.IfElseIns)mi;
				// With an else branch, two lines are written: if to else, and else to the else's
				// own end. Without one, the if links straight to its end.
				if(ie.ElseIns!=null){
					s+="//[IfElse结构链接] "+mi.Name+" ElseIns -> "+ie.ElseIns.Name+",\n";
					s+="//[Else结构链接] "+ie.ElseIns.Name+" CondiEnd -> "+ie.ElseIns.InsEnd.Name+",\n";
				}else{//无else
					s+="//[IfElseEnd结构链接] "+mi.Name+" InsEnd -> "+ie.InsEnd.Name+",\n";
				}
			}

			return s;

		}

		/// <summary>
		/// All objects first have ChipIndex reset to 0. Hardware modules flagged as controllers are
		/// then numbered 0, 1, 2 and so on in list order into a fresh 100-slot ControlList.
		/// </summary>
		static void ClearControlList(n_ImagePanel.ImagePanel GPanel){
			isVmProgram=false;
			ControlList=new n_MyObject.MyObject[100];
			ControlNumber=0;

			n_MyObject.MyObject m;
			n_HardModule.HardModule hm;

			foreach(object o in GPanel.myModuleList){
				m=(n_MyObject.MyObject) o;
				m.ChipIndex=0;

				if(m is n_HardModule.HardModule){
					hm=(n_HardModule.HardModule)m;
					if(hm.isControlModule){
						ControlList[ControlNumber]=hm;
						hm.ChipIndex=ControlNumber;
						ControlNumber++;
					}
				}
			}

			// The fallback runs only when no hardware controller was found. It sets isVmProgram
			// and numbers file objects flagged as controllers in the same way.
			if(ControlNumber==0){//尝试虚拟机模式
				isVmProgram=true;
				foreach(object o in GPanel.myModuleList){
					m=(n_MyObject.MyObject) o;
					m.ChipIndex=0;

					if(m is n_MyFileObject.MyFileObject){
						n_MyFileObject.MyFileObject mfm=(n_MyFileObject.MyFileObject)m;
						if(mfm.isControlModule){
							ControlList[ControlNumber]=mfm;
							mfm.ChipIndex=ControlNumber;
							ControlNumber++;
						}
					}
				}
			}

			// ControlNumber is kept at least 1, so later code sees one controller slot even when
			// ControlList is empty.
			if(ControlNumber==0){//仍然为0，设置为1
				ControlNumber=1;
			}


			// A non-controller module takes the ChipIndex of whatever module its first port
			// connects to. It keeps 0 when that port is MASTER or unconnected. This is a single
			// pass, so if the other end is also a non-controller module, the copied value is
			// whatever that module holds at that point, which depends on list order.
			foreach(object o in GPanel.myModuleList){//根据连接关系，找到控制器大类
				m=(n_MyObject.MyObject) o;
				if(m is n_HardModule.HardModule){
					hm=(n_HardModule.HardModule)m;
					if(hm.isControlModule){//本身就是控制器，跳过
						continue;
					}

					if(hm.PORTList.Length == 0)
						continue;
					n_HardModule.Port pt1 = hm.PORTList[0];	// 第一个端口

					// 本端口是Master或没连接
					if (pt1.ClientType == "MASTER" || pt1.TargetPort == null)
						continue;
					// 把 ChipIndex 设为对面的
					hm.ChipIndex = pt1.TargetPort.Owner.ChipIndex;
				}
			}

			//处理被控端接口映射情况，确定主控端

			foreach(object o in GPanel.myModuleList){
				m=(n_MyObject.MyObject) o;
				if(m is n_HardModule.HardModule){
					hm=(n_HardModule.HardModule)m;
					if(hm.LinkInterfaceList.Length==0)//没有映射接口
						continue;
					// Only the mapping in the first entry's element 0 is used. The part before the
					// first '.' names the mapped module: "ctrl.port" gives "ctrl", and an entry
					// with no '.' gives the whole string.
					String s=hm.LinkInterfaceList[0][0];//找到接口映射信息，由于目前只支持一个主控接口，所以只处理第一个
					String sn=s.Split('.')[0];//映射的主体名
					if(sn=="")//没映射，跳过
						continue;
					n_MyObject.MyObject mt=GPanel.myModuleList.GetModuleFromName(sn);//找到映射的主体
				}
			}

		}

		/// <summary>
		/// Each call overwrites the previous message and object, so only the latest error is kept.
		/// Nothing here clears ExistError again.
		/// </summary>
		public static void SetErrorMes(n_MyObject.MyObject m,String mes){
			ExistError=true;
			ErrorMessage=mes;
			ErrorObject=m;
		}

	}

}
