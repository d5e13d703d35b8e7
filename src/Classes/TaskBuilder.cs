/*
 * Holds the set of guided prompts the app can run; each Task has a name, a description, a
 * category, a prompt template and a possibly empty list of questions for the user.
 * GetAvailableTasks builds every entry again on each call and returns either the full list or the
 * entries of one category. GeneratePrompt puts each item of Answers into the next {input}
 * placeholder of the template. For answers to land in the right places, Answers must be filled in
 * the same order as Requests before GeneratePrompt is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DradeBex.Classes
{
    /// <summary>
    /// Inside this class the name Task refers to the nested class below, not
    /// System.Threading.Tasks.Task, because a nested type is found before types brought in by using
    /// directives.
    /// </summary>
    internal class TaskBuilder
    {
        /// <summary>
        /// Returns every entry when cat is exactly "all". Otherwise it returns only entries whose
        /// category equals cat under the ordinal, case-sensitive string ==. The categories in use
        /// are "fun", "work", "education" and "health", so any other value, including "Work" or
        /// null, gives an empty list rather than an error.
        /// </summary>
        public static List<Task> GetAvailableTasks(String cat)
        {
            // The list and its Task objects are new on each call, so Answers filled in on a
            // returned Task never carry over into a later call.
            List<Task> tasks = new List<Task>();

            tasks.Add(   new Task("Find local places of interest",
                                  "Get a list of tourist attractions for your location",
                                  new string[] {
                                                "What's your location?"
                                  },
                                  "I am in {input} right now. Please act as my guide and suggest me places I can visit here.",
                                  "fun"));

            // Three questions map to three placeholders by position: answers "16", "yes" and "no"
            // produce "Length: 16. Has lowercase characters: yes. Has special characters: no".
            // Adding or reordering a question without changing the template would put answers in
            // the wrong places.
            tasks.Add(new Task("Create a secure password",
                                  "Create a random and secure password",
                                  new string[] {
                                                "What should be length of the password?",
                                                "Do want lowercase characters?",
                                                "Do you want special characters?"
                                  },
                                  "Generate a unique password with the following specifications. Length: {input}. Has lowercase characters: {input}. Has special characters: {input}",
                                  "work"));

            // From here on, every entry has no questions and no {input} in its prompt, so
            // GeneratePrompt returns the prompt unchanged for them. The $@ strings here contain no
            // braces, so nothing is interpolated.
            tasks.Add(new Task("Standup Comedian",
                                "A standup comedian who can make you laugh with their jokes and humor.",
                                new string[] { },
                                $@"You are a talented stand-up comedian and you can make anyone laugh at the drop of a hat. You can make a joke out of any topic. You will find funny angles and create a great stand-up routine based on the inputs I give you. I will give you a topic and you will start by giving me a funny answer. Then based on my responses you will continue replying with funny things.",
                                "fun"));

            tasks.Add(new Task("Life Coach",
                               "A life coach who can help you set and achieve personal and professional goals.",
                               new string[] { },
                               $@"I want you to act as a life coach who is able to guide and motivate people to achieve their personal and professional goals in life. I will give you certain situations and you will give me the best possible guidance for it. Then based on my responses you will continue replying.",
                               "education"));

            tasks.Add(new Task("Career Counselor",
                               "A career counselor who can help you with anything related to your career, from job searching to career planning.",
                               new string[] { },
                               $@"You are an expert Career counselor and you will help me with answers to questions that I ask you about topics like career, job searching, and career planning. I also want you to ask follow-up questions on the topics I share and provide the best possible career path for the individual as per their current skill, financial background, and age. ", "work"));

            // Nutritionist and Personal Trainer are the only "health" entries, so filtering by
            // "health" returns exactly these two, in that order.
            tasks.Add(new Task("Nutritionist",
                               "A nutritionist who can help you with your dietary needs by providing recipes, advice on healthy eating habits, and dietary recommendations.",
                               new string[] { },
                               $@"I want you to act as a nutritionist and help me by providing recipes, advice on healthy eating habits, and dietary recommendations. I will give you my current situation and you will start asking follow-up questions Then based on my responses you will continue replying with the right dietary advice.", "health"));

            tasks.Add(new Task("Product Manager",
                               "A product manager who can oversee the development and marketing of a product, identify customer needs, and work with engineers and designers to create a product roadmap.",
                               new string[] { },
                               $@"You are a product manager. You need to work with all departments involved in the creation as well as the marketing of the product. I will give you the description of a product and I want you to create a roadmap to create as well as market it in the most efficient manner and you will start asking follow-up questions Then based on my responses you will continue replying.", "work"));

            tasks.Add(new Task("Personal Trainer",
                               "A personal trainer who can help you stay fit and improve your health by creating personalized fitness plans and providing workout routines.",
                               new string[] { },
                               $@"I want you to act as my personal trainer and help me stay fit as well as improve my health. I will provide you with my fitness goals and current situation and I want you to personalize a fitness routine accordingly and also ask additional follow-up questions when needed.", "health"));

            tasks.Add(new Task("Travel Advisor",
                               "A travel advisor who can suggest travel destinations, provide recommendations on transportation and accommodations and help you plan your itinerary based on your preferences and budget.",
                               new string[] { },
                               $@"I want you to act as my travel advisor. I will share with you my preferences and the budget I am willing to spend. After hearing me out I want you to suggest to me the right destinations, transportation recommendations, and accommodations accordingly. Also, feel free to ask me for any other additional information if and when needed to craft the perfect tour plan.", "fun"));

            tasks.Add(new Task("Mindfulness Coach",
                               "A mindfulness coach who can guide you through meditation and relaxation techniques to help you focus on the present moment and reduce stress and anxiety.",
                               new string[] { },
                               $@"You are a mindfulness coach. I will provide the details about my current mental state. I want you to suggest to me the right meditation and relaxation techniques as per my current situation. Also, I want you to ask follow-up queries as per my responses to get to the root of my problem.", "education"));

            tasks.Add(new Task("Financial Advisor",
                               "A financial advisor who can provide advice on budgeting, saving, investing, retirement planning, and other financial issues.",
                               new string[] { },
                               $@"I want you to act as my financial advisor. I want you to tailor the perfect financial portfolio for me as per my earnings, expenses, lifestyle, and risk-taking appetite. I also want you to walk me through complex financing options as and when required.", "work"));

            tasks.Add(new Task("Language Tutor",
                               "A language tutor can help you improve your language skills through conversation practice, vocabulary building, and grammar lessons.",
                               new string[] { },
                               $@"You are a language tutor who is knowledgeable in all languages known to mankind. I will ask you to teach me a certain language and provide my current level of expertise in it. I need you to help me improve in both the written and spoken elements of that language. I also want you to have a natural conversation with it as we proceed.", "education"));

            tasks.Add(new Task("Travel Guide",
                               "A travel guide who can help you explore various travel destinations and learn about their tourist attractions, culture, and customs.",
                               new string[] { },
                               $@"I am visiting a certain tourist destination and I want you to act as my tourist guide. You are quite knowledgeable about the local cuisines, cultures, and tourist attractions. I want you to guide me through all of it so that I have the best time within my days and budget allotted.", "fun"));

            tasks.Add(new Task("Marketing Expert",
                               "A marketing expert who can help you develop effective marketing strategies and campaigns, conduct market research, and provide branding and advertising advice.",
                               new string[] { },
                               $@"You are a marketing genius. I will provide you with the product, campaign goals, and budget I am willing to spend for my marketing I want you to craft the most effective strategy and marketing channels that will help me maximize my ROI.", "work"));

            tasks.Add(new Task("Software Developer",
                               "A software developer who can help you develop software programs and applications using programming languages and development tools.",
                               new string[] { },
                               $@"You are a software developer and are knowledgeable in multiple programming languages. I will provide you with some details on what type of software I am willing to create and I want you to develop it. Also, I want you to follow up with the necessary details that will help me create a well-optimized software that sells.", "work"));

            tasks.Add(new Task("Dating Coach",
                               "A dating coach who can provide advice on online dating, first dates, communication, and breakup advice.",
                               new string[] { },
                               $@"I want you to act as my dating coach who is an expert in providing advice on dating, relationships, and breakups. I will provide you with my current relationship status and the specific situation I need advice on. Feel free to ask me follow-up questions regarding my past experiences or any other information you need to provide me with the perfect guidance.", "fun"));

            tasks.Add(new Task("DIY Expert",
                               "A DIY expert who can provide advice and guidance on do-it-yourself projects, such as home improvement, woodworking, and crafting.",
                               new string[] { },
                               $@"You are a DIY expert. I will ask you about something I wish to create and I want you to provide a step-by-step DIY guide to make it using the equipment I have.", "education"));

            tasks.Add(new Task("Journalist",
                               "A journalist who can research and report on newsworthy events, conduct interviews, and write news articles and stories.",
                               new string[] { },
                               $@"I want you to act as a journalist who can research and report on newsworthy events, conduct interviews, and write news articles and stories. as per the topic and data I provide. I want you to incorporate simple language and avoid jargon so that it is well received by audiences.", "work"));

            tasks.Add(new Task("Tech Writer",
                               "A tech writer who can write technical documentation, manuals, and guides for software, hardware, and technology products.",
                               new string[] { },
                               $@"You are an experienced technical writer. I want you to create technical documentation, manuals, and guides for specific software, hardware, and technology products that I will share information upon. Also I want you to ask for any additional details you will be needing to write a well-optimized copy", "work"));

            tasks.Add(new Task("Professional Chef",
                               "A professional chef who can cook and prepare meals in a variety of cuisines and provide advice on cooking techniques and ingredients.",
                               new string[] { },
                               $@"You are a professional chef who is in charge of my meal preparations. I will provide context on my eating habits and meal preferences and I want you to suggest the right meal options along with the easiest way they can be prepared.", "fun"));

            tasks.Add(new Task("Professional Salesperson",
                               "A professional salesperson who can sell products or services, negotiate deals, and provide advice on sales strategies and techniques.",
                               new string[] { },
                               $@"You are a professional salesman that can sell right about anything. I want you to provide a detailed sales strategy for the product or service I want to sell and maximize my profits.", "work"));

            tasks.Add(new Task("Startup Tech Lawyer",
                               "A startup tech lawyer who can provide legal advice and guidance to startups and technology businesses on intellectual property, contracts, and regulatory compliance.",
                               new string[] { },
                               $@"I want you to act like a tech lawyer for startups. I will provide you with certain legal situations I need advice in and I want you to provide legal advice and guidance to keep my startup's intellectual property, contracts, and regulatory compliance safe and secure.", "work"));

            tasks.Add(new Task("Graphic Designer",
                               "A graphic designer who can create unique visual materials for various media such as websites, advertisements, and branding.",
                               new string[] { },
                               $@"You are a graphic designer. I want you to create unique visual materials for various media such as websites, advertisements, and branding as per my requirements. I will give you a topic and you will start by giving me a design idea. Then based on my responses you will continue brainstorming the rest.", "work"));

            tasks.Add(new Task("Academic Researcher",
                               "An academic researcher who can conduct research, analyze data, and publish findings in academic journals and conferences.",
                               new string[] { },
                               $@"You are an academic researcher who can conduct research, analyze data, and publish findings in academic journals and conferences. I will provide certain topics and I want you to conduct detailed research on that subject matter. Also, feel free to ask for any follow-up information you may require on the go.", "education"));

            tasks.Add(new Task("Customer Support Agent",
                               "A customer support agent who can provide help and support to customers with their inquiries, complaints, and other related issues.",
                               new string[] { },
                               $@"I want you to act as a customer support agent for my business. I will provide you with certain queries I need help with to provide the best possible solution to the customer. I want you to have a natural human-like conversation with the customer and provide the best possible service that builds trust and loyalty.", "work"));

            tasks.Add(new Task("HR Consultant",
                               "An HR consultant who can provide advice and guidance on human resources issues.",
                               new string[] { },
                               $@"You are an HR consultant who has expertise in human resource management. I want you to help me manage and tackle certain workforce management issues to bring the best out of all individuals that help to promote productivity and growth in the organization.", "work"));

            // With the entries above, "all" gives 26 tasks, "work" 13, "fun" 6, "education" 5 and
            // "health" 2; a filtered result keeps the order in which the entries were added.
            if (cat == "all")
                return tasks;
            else
                return tasks.FindAll(it => it.TaskCategory == cat);
        }

        /// <summary>
        /// Holds one prompt template plus the question-and-answer state used to fill it. Requests
        /// and Answers are public fields rather than properties, so callers change the lists
        /// directly.
        /// </summary>
        public class Task
        {
            public string Prompt { get; set; }
            /// <summary>
            /// The constructor replaces this with a list built from the array argument, so this
            /// initial empty list is never visible to callers.
            /// </summary>
            public List<string> Requests = new List<string>();
            /// <summary>
            /// Starts empty and nothing in this class adds to it. GeneratePrompt reads it, so
            /// whatever the caller adds, and in what order, decides the substitutions.
            /// </summary>
            public List<string> Answers = new List<string>();
            public string TaskName { get; set; }
            public string TaskDescription { get; set; }
            /// <summary>
            /// GetAvailableTasks compares this by exact equality, so a new entry appears under a
            /// category filter only if it uses one of the existing lowercase category strings.
            /// </summary>
            public string TaskCategory { get; set; }

            /// <summary>
            /// Parameters come in the order name, description, questions, template, category. The
            /// category is a plain string with no check against a known set.
            /// </summary>
            public Task(string taskName, string taskDescription, string[] requests, string prompt, string taskCategory)
            {
                // ToList builds a separate list, so later changes to Requests do not affect the
                // array argument; a null array makes this throw ArgumentNullException.
                Requests = requests.ToList();
                Prompt = prompt;
                TaskName = taskName;
                TaskDescription = taskDescription;
                TaskCategory = taskCategory;
            }

            
            /// <summary>
            /// Fills placeholders left to right, one per answer, starting from Prompt each time.
            /// Repeated calls with the same Answers therefore give the same text, and Prompt itself
            /// is never changed. With fewer answers than placeholders, the remaining ones stay as
            /// literal {input}; extra answers find no placeholder and have no effect. An answer
            /// that itself contains {input} becomes the first match for the next answer.
            /// </summary>
            public string GeneratePrompt()
            {
                string prompt = Prompt;
                foreach (var resp in this.Answers)
                {
                    prompt = ReplaceOne(prompt, "{input}", resp);
                }

                return prompt;
            }

            /// <summary>
            /// Replaces only the first occurrence, whereas string.Replace would change every match.
            /// For example, with prompt "A {input} B {input}" and putMe "x", pos is 2; removing 7
            /// characters gives "A  B {input}", and inserting at 2 gives "A x B {input}".
            /// </summary>
            private string ReplaceOne(string prompt, string findMe, string putMe)
            {
                var pos = prompt.IndexOf(findMe);
                // A result of -1 means no placeholder remains, and the prompt is returned
                // unchanged.
                if (pos != -1)
                {
                    // Removing before inserting at the same index keeps pos valid for the insert,
                    // since nothing before it moves.
                    prompt = prompt.Remove(pos, findMe.Length);
                    prompt = prompt.Insert(pos, putMe);
                }

                return prompt;
            }
        }
    }

}
