/*
 * Holds a component's breakpoint state; execution stops only when it is on and enabled, and
 * switching it on also forces enabled and visible to true so it cannot be on yet hidden.
 */
using Agilent.B1500.Scripting;
using Agilent.B1500.Scripting.ServiceInterface;

namespace Agilent.B1500.Scripting.Program {
	public class BreakPoint {
		private bool on;
		private bool enabled;
		private bool visible;

		public BreakPoint() {
			this.on = false;
			this.enabled = true;
			this.visible = true;
		}

		public bool On{
			get{ 
				return on;
			}
			set{
				this.on = value;
				//ON時にdisabled, invisibleだったら変になるから、どちらもオンにする
				if ( on ) {
					this.enabled = true;
					this.visible = true;
				}
			}
		}
		public bool Enabled{
			get{ 
				return enabled;
			}
			set{
				this.enabled = value;
			}
		}
		public bool Visible{
			get{ 
				return visible;
			}
			set{
				this.visible = value;
			}
		}

		public bool Breaked(){
			// Visibility does not affect stopping.
			return this.on && this.enabled;
		}
	}
}
